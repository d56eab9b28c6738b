using UnityEngine;

/// <summary>
/// Enemy that switches between action phases instead of patrolling.
/// </summary>
public abstract class Miniboss : Enemy
{
    protected float nextActionChange;
    // Fewest and most seconds between phases.
    [SerializeField] protected float[] actionChangeLimits = {2f, 5f};

    // A miniboss has no patrol.
    protected override string firstState => "DEFAULT";

    protected virtual void changeAction(string newState)
    {
        state = newState;
    }
}
