/*
 * Keeps combat bookkeeping: running counters for taunts and ids, how often each attacker has hit
 * each target, and the current ability-attack target of each actor. Lookups on unknown actors
 * return 0 or false without adding entries.
 */
using System.Collections.Generic;


public class ActorsStatistics
{
    /// <summary>
    /// Both counters pre-increment on every read, so the first read returns 1 and each later read
    /// returns a new value.
    /// </summary>
    int _nextTaunt = 0;
    public int nextTaunt
    {
        get { return ++_nextTaunt; }
    }

    int _nextId = 0;
    public int nextId
    {
        get { return ++_nextId; }
    }

    /// <summary>
    /// Keyed first by target, then by attacker.
    /// </summary>
    Dictionary<Actor, Dictionary<Actor, AttackInfo>> _attackers = new Dictionary<Actor, Dictionary<Actor, AttackInfo>>();
    Dictionary<Actor, Actor> _targetsForAbilityAttack = new Dictionary<Actor, Actor>();

    public class AttackInfo
    {
        public int amount;
        public int taunt;
        public AttackInfo()
        {
            amount = 0;
            taunt = 0;
        }
    }

    /// <summary>
    /// Drops the actor's own target entry and its ability-attack target, but not its entries as an
    /// attacker in other targets' maps.
    /// </summary>
    public void RemoveActor(Actor actor)
    {
        _attackers.Remove(actor);
        _targetsForAbilityAttack.Remove(actor);
    }

    public void RemoveAttackers(Actor actor)
    {
        _attackers.Remove(actor);
    }

    /// <summary>
    /// Creates missing entries on demand and returns the stored AttackInfo, so callers update
    /// amount and taunt on it directly.
    /// </summary>
    public AttackInfo ExpandAttackers(Actor target, Actor actor)
    {
        if (!_attackers.ContainsKey(target))
            _attackers[target] = new Dictionary<Actor, AttackInfo>();
        var atackStats = _attackers[target];
        if (!atackStats.ContainsKey(actor))
            atackStats[actor] = new AttackInfo();
        return atackStats[actor];
    }

    public int WasAttacker(Actor target, Actor actor)
    {
        if (!_attackers.ContainsKey(target)) return 0;
        if (!_attackers[target].ContainsKey(actor)) return 0;

        return _attackers[target][actor].amount;
    }

    public int WasTauntAttacker(Actor target, Actor actor)
    {
        if (!_attackers.ContainsKey(target)) return 0;
        if (!_attackers[target].ContainsKey(actor)) return 0;

        return _attackers[target][actor].taunt;
    }

    public void SetTargetForAbilityAttack(Actor target, Actor actor)
    {
        // A null target clears the actor's entry instead of storing null.
        if (target == null)
            _targetsForAbilityAttack.Remove(actor);
        else
            _targetsForAbilityAttack[actor] = target;
    }

    public bool IsTargetForAbilityAttack(Actor target, Actor actor)
    {
        Actor a = null;
        _targetsForAbilityAttack.TryGetValue(actor, out a);
        // False when the actor has no entry or its stored target differs.
        return a != null && a == target;
    }
}
