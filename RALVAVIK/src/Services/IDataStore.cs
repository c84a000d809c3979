/*
 * Generic async store contract: add, update, delete and fetch items by string id, or fetch all
 * with optional forced refresh.
 */
#region using
using System.Collections.Generic;
using System.Threading.Tasks;
#endregion
namespace RALVAVIK.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
