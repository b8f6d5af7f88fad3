/*
 * Declares the contract for producing a new ID string from generation parameters.
 */
namespace CommonUnit.IDGenerator
{
    public interface IIDGenerator
    {
        string GeneratNewID(IDGenerateParm parm);
    }
}
