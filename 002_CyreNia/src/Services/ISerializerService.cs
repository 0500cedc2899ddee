/*
 * Generic contract to save a model of any type to a path and load one back.
 */
using CyreNia.Model;

namespace CyreNia.Services
{
    public interface ISerializerService
    {
        void Save<T>(string path, T model);
        T Load<T>(string path);
    }
}
