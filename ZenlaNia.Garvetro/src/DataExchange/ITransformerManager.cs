using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    public interface ITransformerManager
    {
        /// <summary>
        /// The same lookup by id is offered synchronously and as a Task.
        /// </summary>
        Task<Transformer> GetByIdAsync(System.Guid id);
        Transformer GetById(System.Guid id);
    }
}
