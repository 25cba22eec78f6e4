/*
 * Generates, at runtime, one class per entity type that implements IORMapping<T> with IL built
 * from the entity's public properties and a DataSchema, so DataRow-to-entity and entity-to-command
 * mapping runs without per-call reflection. CreateORMappingType caches one generated type per
 * entity type under a lock, and DoCreateORMappingType defines it in the module shared by this
 * emitter instance and emits GetEntityFrom, FillParameterValue, SetIdentity, GetPropertyValue and
 * LoadBlob. Mostly only properties whose name has a schema column take part; GetPropertyValue
 * covers every public instance property. When built with save enabled, Save writes the assembly to
 * disk.
 */
using System;
using System.Data;
using System.Reflection;
using System.Reflection.Emit;
using ESBasic.Emit;
using ESBasic.Helpers;
using DataRabbit.DBAccessing.Schema;
using DataRabbit;
using ESBasic;
using System.Collections.Generic;

namespace DataRabbit.DBAccessing.Mapping
{
	public class ORMappingEmitter
	{
		/// <summary>
		/// Chains with save set to false, so the dynamic assembly is run-only and Save does
		/// nothing.
		/// </summary>
		public ORMappingEmitter(string _parameterPrefix)
			: this(_parameterPrefix, false)
		{	
		}
		private bool saveFile = false;
		private string theFileName = "DataRabbitDynaAssembly.dll";

		/// <summary>
		/// Keyed by entity type only, so the DataSchema given on the first request for a type
		/// decides its mapping for every later call; guarded by the lock in CreateORMappingType.
		/// </summary>
		private IDictionary<Type,Type> dicORMappingType = new Dictionary<Type, Type>();
		private AssemblyBuilder dynamicAssembly ;
		private ModuleBuilder moduleBuilder ;
		private string parameterPrefix = "@";
		/// <summary>
		/// Each instance defines its own dynamic assembly and single module, and every generated
		/// mapping type goes into that module.
		/// </summary>
		public ORMappingEmitter(string _parameterPrefix, bool save)
		{
			this.saveFile = save ;
			this.parameterPrefix = _parameterPrefix;
			AssemblyBuilderAccess access = this.saveFile?AssemblyBuilderAccess.RunAndSave : AssemblyBuilderAccess.Run;

			this.dynamicAssembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("DataRabbitDynaAssembly"), access);
			if(this.saveFile)
			{
				// The file name is given to the module only when saving, since it is needed for
				// Save to write it out.
				this.moduleBuilder = this.dynamicAssembly.DefineDynamicModule("MainModule", this.theFileName);
			}
			else
			{
				this.moduleBuilder = this.dynamicAssembly.DefineDynamicModule("MainModule");
			}
		}



		public Type CreateORMappingType(Type entityType, DataSchema dataSchema)
		{
			lock(this.dicORMappingType)
			{
				if(this.dicORMappingType.ContainsKey(entityType))
				{
					return  this.dicORMappingType[entityType] ;
				}

				// Generation stays inside the lock so concurrent callers never define the same
				// entity's type twice in the shared module.
				Type ormType = this.DoCreateORMappingType(entityType, dataSchema) ;
				this.dicORMappingType.Add(entityType, ormType);

				return ormType ;
			}
		}

		/// <summary>
		/// A no-op unless the emitter was constructed with save set to true.
		/// </summary>
		public void Save()
		{
			if(this.saveFile)
			{
				this.dynamicAssembly.Save(theFileName) ;
			}
		}

		private Type DoCreateORMappingType(Type entityType, DataSchema dataSchema)
		{
			Type baseType = typeof (IORMapping<>);
			Type ormapType = baseType.MakeGenericType(entityType);
			// For an entity named Shop.User the generated type is
			// DataRabbitDynaAssembly.Shop.UserORMapping.
			TypeBuilder tb = this.moduleBuilder.DefineType("DataRabbitDynaAssembly." +entityType.FullName +"ORMapping", TypeAttributes.Public);
			
			tb.AddInterfaceImplementation(ormapType);
			// Public parameterless constructor whose body only returns.
			ConstructorBuilder ctorBuilder = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, null);
			ILGenerator ctorEmitter = ctorBuilder.GetILGenerator();
			ctorEmitter.Emit(OpCodes.Ret);


			//	GetEntityFrom method
			MethodInfo getEntityFromMethod = ormapType.GetMethod("GetEntityFrom");
			this.EmitGetEntityFromMethod(tb, getEntityFromMethod, entityType,dataSchema);

			MethodInfo fillParameterValueMethod = ormapType.GetMethod("FillParameterValue");
			this.EmitFillParameterValueMethod(tb,fillParameterValueMethod, entityType, dataSchema);


			MethodInfo setIdentityMethod = ormapType.GetMethod("SetIdentity");
			this.EmitSetIdentityMethod(tb,setIdentityMethod, entityType, dataSchema);

			MethodInfo getPropertyValueMethod = ormapType.GetMethod("GetPropertyValue");
			this.EmitGetPropertyValueMethod(tb,getPropertyValueMethod, entityType);
			// LoadBlob method

			MethodInfo loadBlobMethod = ormapType.GetMethod("LoadBlob");
			this.EmitLoadBlobMethod(tb, loadBlobMethod,  entityType, dataSchema);

			// CreateType completes the type; no members can be added to the TypeBuilder
			// afterwards.
			return tb.CreateType() ;
		}

		/// <summary>
		/// The emitted GetEntityFrom builds the entity with its public parameterless constructor
		/// into local 0, copies each mapped non-blob property from the DataRow in argument 1, then
		/// copies blob properties only when argument 2 is true, and returns local 0.
		/// </summary>
		private void EmitGetEntityFromMethod(TypeBuilder typeBuilder,MethodInfo baseMethod, Type entityType,DataSchema dataSchema)
		{
			// The interface method's attributes are reused without Abstract so a body can be
			// supplied; DefineMethodOverride at the end binds it to the interface slot.
			MethodBuilder methodBuilder = typeBuilder.DefineMethod("GetEntityFrom", baseMethod.Attributes & (~MethodAttributes.Abstract), baseMethod.CallingConvention, baseMethod.ReturnType,EmitHelper.GetParametersType(baseMethod));			
			ILGenerator methodGen = methodBuilder.GetILGenerator();	
			Label endLabel = methodGen.DefineLabel();
			methodGen.DeclareLocal(entityType);

			methodGen.Emit(OpCodes.Nop);
			methodGen.Emit(OpCodes.Newobj, entityType.GetConstructor(new Type[0]));
			methodGen.Emit(OpCodes.Stloc_0);


			IList<PropertyInfo> blobProperties = new List<PropertyInfo>();
			foreach(PropertyInfo property in entityType.GetProperties())
			{
				ColumnSchema column  = dataSchema.GetColumnSchema(property.Name) ;
				if(column == null)
				{
					continue;
				}
				else if(property.PropertyType == typeof(byte[]) && (!column.IsTimestamp))//将二进制放在最后面读
				{
					blobProperties.Add(property);
					continue ;
				}
				EmitSetProperty(entityType,methodGen,property) ;
			}

			if(blobProperties.Count > 0)/// BLOB
			{
				// When argument 2 is false, control jumps to endLabel and every blob assignment is
				// skipped.
				methodGen.Emit(OpCodes.Ldarg_2);
				methodGen.Emit(OpCodes.Brfalse,endLabel);
				foreach(PropertyInfo property in blobProperties)
				{
					EmitSetProperty(entityType,methodGen,property) ;
				}
			}
			methodGen.MarkLabel(endLabel);
			methodGen.Emit(OpCodes.Nop);
			methodGen.Emit(OpCodes.Ldloc_0);
			methodGen.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(methodBuilder, baseMethod);
		}


		/// <summary>
		/// Emits code that reads row[propertyName] and, unless it is DBNull.Value, converts it and
		/// assigns it to the entity held in local 0. Callers must have declared local 0 as the
		/// entity type and pass the DataRow as argument 1.
		/// </summary>
		private  static  void EmitSetProperty(Type entityType,ILGenerator ilGenerator,PropertyInfo property)
		{
			MethodInfo getItemMethord = typeof(System.Data.DataRow).GetMethod("get_Item", new Type[1]{typeof(string)});
			FieldInfo dbNullValue = typeof(DBNull).GetField("Value") ;

			Label endLabel = ilGenerator.DefineLabel();

			string propertyName = property.Name ;
			ilGenerator.Emit(OpCodes.Ldarg_1);			
			ilGenerator.Emit(OpCodes.Ldstr, propertyName);
			ilGenerator.EmitCall(OpCodes.Callvirt, getItemMethord, new Type[1]{typeof(string)});						
			// Reference comparison with DBNull.Value; on a match the assignment is skipped and the
			// property keeps its default value.
			ilGenerator.Emit(OpCodes.Ldsfld, dbNullValue);			
			ilGenerator.Emit(OpCodes.Ceq);							
			ilGenerator.Emit(OpCodes.Brtrue, endLabel);				 

			ilGenerator.Emit(OpCodes.Nop);

			MethodInfo convertToStrMethod = typeof(object).GetMethod("ToString");

			ilGenerator.Emit(OpCodes.Ldloc_0);			
			ilGenerator.Emit(OpCodes.Ldarg_1);			
			ilGenerator.Emit(OpCodes.Ldstr, propertyName);
			ilGenerator.EmitCall(OpCodes.Callvirt, getItemMethord, new Type[1]{typeof(string)});						

			// Unbox.any needs the column's boxed type to match the property type exactly, e.g. an
			// Int32 column into an int property; any other pairing throws InvalidCastException at
			// run time.
			if(property.PropertyType.IsValueType)
			{
				ilGenerator.Emit(OpCodes.Unbox_Any, property.PropertyType);
			}
			else if(property.PropertyType == typeof(byte[]))
			{
				ilGenerator.Emit(OpCodes.Castclass, property.PropertyType);
			}
			else if(property.PropertyType != typeof(object))
			{
				ilGenerator.EmitCall(OpCodes.Callvirt, convertToStrMethod, null);										
				if(property.PropertyType != typeof(string))
				{
					MethodInfo parseMethod = property.PropertyType.GetMethod("Parse", new Type[1]{typeof(string)});
					ilGenerator.EmitCall(OpCodes.Call, parseMethod, new Type[1]{typeof(string)});					
				}
			}
				

			// Assignment needs a public setter found by its "set_" name.
			MethodInfo setIdMethod = entityType.GetMethod("set_"+propertyName, new Type[1]{property.PropertyType});
			ilGenerator.EmitCall(OpCodes.Callvirt, setIdMethod, new Type[1]{property.PropertyType});								
			ilGenerator.Emit(OpCodes.Nop);

			ilGenerator.MarkLabel(endLabel);

		}

		/// <summary>
		/// The emitted LoadBlob assigns only the deferred blob properties, using the entity in
		/// argument 1 and the DataRow in argument 2, with the same blob rule as GetEntityFrom.
		/// </summary>
		private void EmitLoadBlobMethod(TypeBuilder typeBuilder,MethodInfo baseMethod, Type entityType,DataSchema dataSchema)
		{
			MethodBuilder methodBuilder = typeBuilder.DefineMethod("LoadBlob", baseMethod.Attributes & (~MethodAttributes.Abstract), baseMethod.CallingConvention, baseMethod.ReturnType,EmitHelper.GetParametersType(baseMethod));			
			ILGenerator methodGen = methodBuilder.GetILGenerator();	

			methodGen.Emit(OpCodes.Nop);

			IList<PropertyInfo> blobProperties = new List<PropertyInfo>();
			foreach(PropertyInfo property in entityType.GetProperties())
			{
				ColumnSchema column  = dataSchema.GetColumnSchema(property.Name) ;
				if(column == null)
				{
					continue;
				}
				else if(property.PropertyType == typeof(byte[]) && (!column.IsTimestamp))//将二进制放在最后面读
				{
					blobProperties.Add(property);
					continue ;
				}
			}

			if(blobProperties.Count > 0)/// BLOB
			{
				MethodInfo getItemMethord = typeof(System.Data.DataRow).GetMethod("get_Item", new Type[1]{typeof(string)});

				foreach(PropertyInfo property in blobProperties)
				{
					string propertyName = property.Name;

					methodGen.Emit(OpCodes.Nop);

					methodGen.Emit(OpCodes.Ldarg_1);
					methodGen.Emit(OpCodes.Ldarg_2);


					methodGen.Emit(OpCodes.Ldstr, propertyName);
					methodGen.EmitCall(OpCodes.Callvirt, getItemMethord, new Type[1]{typeof(string)});						
					
					// Isinst leaves null for a DBNull column value, so a null blob column sets the
					// property to null instead of skipping it.
					methodGen.Emit(OpCodes.Isinst, property.PropertyType);

					MethodInfo setPropMethod = entityType.GetMethod("set_"+propertyName, new Type[1]{property.PropertyType});
					methodGen.EmitCall(OpCodes.Callvirt, setPropMethod, new Type[1]{property.PropertyType});								
					methodGen.Emit(OpCodes.Nop);				
				}
			}
			methodGen.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(methodBuilder, baseMethod);
		}

		/// <summary>
		/// The emitted FillParameterValue takes the command in argument 1 and the entity in
		/// argument 2; for every property named in the schema it sets Parameters[prefix +
		/// name].Value to DataHelper.GetSafeDbValue of the property value. The command must already
		/// hold a parameter of that name for each mapped property.
		/// </summary>
		private void EmitFillParameterValueMethod(TypeBuilder typeBuilder,MethodInfo baseMethod, Type entityType, DataSchema dataSchema)
		{
			MethodInfo commandParametersProperty = typeof (IDbCommand).GetMethod("get_Parameters", new Type[0]);
			MethodInfo commandParametersItemProperty = typeof (IDataParameterCollection).GetMethod("get_Item", new Type[1]{typeof(string)});
			MethodInfo setParemeterValueMethod = typeof (IDataParameter).GetMethod("set_Value", new Type[1]{typeof(object)});
			MethodInfo safeDbMethod = typeof(DataHelper).GetMethod("GetSafeDbValue", new Type[1]{typeof(object)});

			MethodBuilder methodBuilder = typeBuilder.DefineMethod("FillParameterValue", baseMethod.Attributes & (~MethodAttributes.Abstract), baseMethod.CallingConvention, baseMethod.ReturnType, EmitHelper.GetParametersType(baseMethod));
			
			ILGenerator methodGen = methodBuilder.GetILGenerator();		
			methodGen.Emit(OpCodes.Nop);
				
			foreach(PropertyInfo property in entityType.GetProperties())
			{
				//only when the column exists in inMemoryTable, we write the  
				if(!dataSchema.Contains(property.Name))
				{
					continue ;	
				}

				string propertyName = property.Name ;
				methodGen.Emit(OpCodes.Nop);
				methodGen.Emit(OpCodes.Ldarg_1);
				methodGen.EmitCall(OpCodes.Callvirt, commandParametersProperty, new Type[0]);
				methodGen.Emit(OpCodes.Ldstr, this.parameterPrefix +propertyName);
				methodGen.EmitCall(OpCodes.Callvirt, commandParametersItemProperty, new Type[1]{typeof(string)});
				methodGen.Emit(OpCodes.Castclass, typeof(System.Data.IDbDataParameter));

				methodGen.Emit(OpCodes.Ldarg_2);

				MethodInfo propGetMethod = entityType.GetMethod("get_"+propertyName, new Type[0]);
				methodGen.EmitCall(OpCodes.Callvirt, propGetMethod, new Type[0]);
				if(property.PropertyType.IsValueType)
				{
					// GetSafeDbValue takes object, so value-type property values are boxed first.
					methodGen.Emit(OpCodes.Box, property.PropertyType);
					methodGen.EmitCall(OpCodes.Call, safeDbMethod, new Type[1]{typeof(object)});
				}	
				else
				{
					methodGen.EmitCall(OpCodes.Call, safeDbMethod, new Type[1]{typeof(object)});
				}
				methodGen.EmitCall(OpCodes.Callvirt, setParemeterValueMethod, new Type[1]{typeof(object)});
			}
			methodGen.Emit(OpCodes.Nop);
			methodGen.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(methodBuilder, baseMethod);
		}

		/// <summary>
		/// The emitted SetIdentity assigns argument 2 to the property named by the schema's
		/// AutoIncreasedColumn on the entity in argument 1. Only the first matching property is
		/// handled, and if none matches the body just returns.
		/// </summary>
		private void EmitSetIdentityMethod(TypeBuilder typeBuilder,MethodInfo baseMethod,Type entityType, DataSchema dataSchema)
		{
			MethodBuilder methodBuilder = typeBuilder.DefineMethod("SetIdentity", baseMethod.Attributes & (~MethodAttributes.Abstract), baseMethod.CallingConvention, baseMethod.ReturnType, EmitHelper.GetParametersType(baseMethod));
					
			ILGenerator methodGen = methodBuilder.GetILGenerator();		
			methodGen.Emit(OpCodes.Nop);
				
			foreach(PropertyInfo property in entityType.GetProperties())
			{
				//only when the column exists in inMemoryTable, we write the  
				if(!dataSchema.Contains(property.Name))
				{
					continue ;	
				}

				if(dataSchema.AutoIncreasedColumn != property.Name)
				{
					continue ;
				}

				string propertyName = property.Name ;
				methodGen.Emit(OpCodes.Nop);
				methodGen.Emit(OpCodes.Ldarg_1);
				methodGen.Emit(OpCodes.Ldarg_2);

				// Int64 properties take argument 2 unchanged; Int32, Int16 and Byte are narrowed
				// by the conv opcodes below.
				if(property.PropertyType == typeof(System.Int64))
				{
				}
				else if(property.PropertyType == typeof(System.Int32))
				{
					methodGen.Emit(OpCodes.Conv_I4);
				}
				else if(property.PropertyType == typeof(System.Int16))
				{
					methodGen.Emit(OpCodes.Conv_I2);
				}
				else if(property.PropertyType == typeof(System.Byte))
				{
					methodGen.Emit(OpCodes.Conv_I1);
				}
				else
				{
					// Thrown while the type is being generated, so CreateORMappingType fails for
					// entities whose auto-increased property has any other type.
					throw new Exception(string.Format("The AutoIncreased Column [{0}] which type is {1} hasn't been supported !", propertyName, property.PropertyType));
				}
					
				MethodInfo propSetMethod = entityType.GetMethod("set_"+propertyName, new Type[1]{property.PropertyType});
				methodGen.EmitCall(OpCodes.Callvirt, propSetMethod, new Type[1]{property.PropertyType});								
				break ;
			}
			methodGen.Emit(OpCodes.Nop);
			methodGen.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(methodBuilder, baseMethod);
		}

		/// <summary>
		/// The emitted GetPropertyValue tests argument 2 against each public instance property name
		/// in turn with string equality, which is case-sensitive. On a match the getter result,
		/// boxed if needed, goes to local 0 and control jumps to retLabel. With properties Id and
		/// Name, "Age" fails both tests, reaches endLabel and returns null.
		/// </summary>
		private void EmitGetPropertyValueMethod(TypeBuilder typeBuilder,MethodInfo baseMethod,Type entityType)
		{
			MethodBuilder methodBuilder = typeBuilder.DefineMethod("GetPropertyValue", baseMethod.Attributes & (~MethodAttributes.Abstract), baseMethod.CallingConvention, baseMethod.ReturnType, EmitHelper.GetParametersType(baseMethod));
			
			MethodInfo strHelperMethod = typeof (string).GetMethod("op_Equality", new Type[2]{typeof(string),typeof(string)});
			ILGenerator methodGen = methodBuilder.GetILGenerator();		
				
			methodGen.DeclareLocal(typeof(Object));

			methodGen.Emit(OpCodes.Nop);

			PropertyInfo[] properties = entityType.GetProperties(	BindingFlags.Public | BindingFlags.GetProperty|BindingFlags.Instance);

			Label endLabel = methodGen.DefineLabel();	
			Label retLabel = methodGen.DefineLabel();	


			// One extra slot so the last property's failed test branches to endLabel.
			Label[] nextLables = new Label[properties.Length+1];
			for(int i=0 ; i<properties.Length ; i++)
			{
				nextLables[i] = methodGen.DefineLabel();	
			}
			nextLables[properties.Length] = endLabel ;

			for(int i=0 ; i<properties.Length ; i++)	
			{
				PropertyInfo property = properties[i];
				methodGen.MarkLabel(nextLables[i]);
					
				methodGen.Emit(OpCodes.Ldarg_2);
				string propertyName = property.Name ;
				methodGen.Emit(OpCodes.Ldstr, propertyName);
				methodGen.EmitCall(OpCodes.Call, strHelperMethod, new Type[2]{typeof(string),typeof(string)});
				methodGen.Emit(OpCodes.Brfalse,nextLables[i+1]);
				methodGen.Emit(OpCodes.Nop);

				methodGen.Emit(OpCodes.Ldarg_1);
				MethodInfo propGetMethod = entityType.GetMethod("get_"+propertyName, new Type[0]);
				methodGen.EmitCall(OpCodes.Callvirt, propGetMethod, new Type[0]);
				if(property.PropertyType.IsValueType)
				{
					methodGen.Emit(OpCodes.Box, property.PropertyType);
				}	
				methodGen.Emit(OpCodes.Stloc_0);
				methodGen.Emit(OpCodes.Br,retLabel);
			}

			methodGen.MarkLabel(endLabel);
			methodGen.Emit(OpCodes.Ldnull);
			methodGen.Emit(OpCodes.Stloc_0);
			methodGen.Emit(OpCodes.Br,retLabel);
				
			methodGen.MarkLabel(retLabel);
			methodGen.Emit(OpCodes.Ldloc_0);
			methodGen.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(methodBuilder, baseMethod);
		}


	}
}
