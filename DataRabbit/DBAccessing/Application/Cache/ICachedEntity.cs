/*
 * Gives each cached entity the key its cache indexes it by.
 */
namespace DataRabbit.DBAccessing.Application.Cache
{
    public interface ICachedEntity<TPKey>
	{
        TPKey GetID();
	}
}
