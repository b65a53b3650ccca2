/*
 * Two keys in one enum, AttackCards as 0 and StackInt as 1.
 */
namespace SelroVan.AI.BehaviourTrees
{
    public enum ContextAccessor
    {
        AttackCards,
        StackInt
    }
}
