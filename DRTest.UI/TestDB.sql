-- TestDB：图书借阅演示程序（DRTest）的数据库，运行于 SQL Server。
-- 表和字段与 DRTest.Entity 的实体一致；Enabled、Returned 用 bit，读出为 bool。
-- 示例会员的密码都是 123456，Password 字段保存其 MD5 值（32 个小写十六进制字符）：
--   e10adc3949ba59abbe56e057f20f883e
-- 会员登录成功后，该字段改存 MD5 值的加盐哈希。
-- 会员 wangwu 已停用，用来演示停用会员的登录和借书被拒绝。

create table Book
(
    ID nvarchar(40) not null primary key,
    Name nvarchar(200) not null,
    Author nvarchar(200) not null,
    Price decimal(18, 2) not null,
    Press nvarchar(200) not null,
    ReleaseTime datetime not null
)
GO

create table Member
(
    ID nvarchar(20) not null primary key,
    Password nvarchar(32) not null,
    Name nvarchar(32) not null,
    UserLevel tinyint not null,
    Enabled bit not null,
    LastLoginTime datetime not null,
    RegisterTime datetime not null
)
GO

create table RentRecord
(
    AutoID int identity(1,1) primary key,
    MemberID nvarchar(20) not null,
    BookID nvarchar(40) not null,
    RentTime datetime not null,
    Returned bit not null,
    ReturnTime datetime not null
)
GO

insert into Book (ID, Name, Author, Price, Press, ReleaseTime) values (N'ISBN7-111-00001', N'数据库系统概论', N'王珊', 39.00, N'高等教育出版社', '2006-05-01')
insert into Book (ID, Name, Author, Price, Press, ReleaseTime) values (N'ISBN7-111-00002', N'C#程序设计', N'李明', 58.50, N'清华大学出版社', '2008-09-01')
insert into Book (ID, Name, Author, Price, Press, ReleaseTime) values (N'ISBN7-111-00003', N'设计模式', N'张伟', 75.00, N'机械工业出版社', '2007-01-15')
insert into Book (ID, Name, Author, Price, Press, ReleaseTime) values (N'ISBN7-111-00004', N'算法导论', N'陈刚', 128.00, N'机械工业出版社', '2006-09-01')
insert into Book (ID, Name, Author, Price, Press, ReleaseTime) values (N'ISBN7-111-00005', N'软件工程', N'赵强', 45.00, N'清华大学出版社', '2009-03-01')
GO

insert into Member (ID, Password, Name, UserLevel, Enabled, LastLoginTime, RegisterTime) values (N'zhangsan', N'e10adc3949ba59abbe56e057f20f883e', N'张三', 0, 1, '2009-01-01', '2009-01-01')
insert into Member (ID, Password, Name, UserLevel, Enabled, LastLoginTime, RegisterTime) values (N'lisi', N'e10adc3949ba59abbe56e057f20f883e', N'李四', 1, 1, '2009-01-01', '2009-01-01')
insert into Member (ID, Password, Name, UserLevel, Enabled, LastLoginTime, RegisterTime) values (N'wangwu', N'e10adc3949ba59abbe56e057f20f883e', N'王五', 2, 0, '2009-01-01', '2009-01-01')
GO

insert into RentRecord (MemberID, BookID, RentTime, Returned, ReturnTime) values (N'zhangsan', N'ISBN7-111-00001', '2009-02-01 10:00:00', 1, '2009-02-10 10:00:00')
insert into RentRecord (MemberID, BookID, RentTime, Returned, ReturnTime) values (N'zhangsan', N'ISBN7-111-00003', '2009-03-01 10:00:00', 0, '2009-03-01 10:00:00')
insert into RentRecord (MemberID, BookID, RentTime, Returned, ReturnTime) values (N'lisi', N'ISBN7-111-00002', '2009-02-15 14:30:00', 1, '2009-02-20 09:00:00')
GO
