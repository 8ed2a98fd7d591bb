/*
 * Repairs an object using an untyped parameter whose meaning is set by each implementer.
 */
namespace TelleVel.Tree.Interfaces
{
    public interface IRepairable
    {
        void Repair(object param);
    }
}
