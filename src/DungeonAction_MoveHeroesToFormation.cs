/*
 * Moves every living hero to its place in a formation, or along a per-hero corridor path, with a
 * temporarily assigned speed. It completes when all the heroes it sent report that their move has
 * finished. Start queues the movement, appends a trigger that waits for liveHeroes to empty, and
 * then runs the sequence. The OnMoveFinished handler removes heroes from liveHeroes and takes off
 * the shared speed modification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_MoveHeroesToFormation : ActionSequence {
	DungeonContext ctx;
	Spawn[] formation;
    Spawn[][] transitionFormation;
	bool force;
	ActorModification speedModification;

	private List<Actor> liveHeroes = new List<Actor>();

	public DungeonAction_MoveHeroesToFormation(DungeonContext ctx, Spawn[] formation, bool force = false) {
		this.ctx = ctx;
		this.formation = formation;
		this.force = force;
	}

	public DungeonAction_MoveHeroesToFormation(DungeonContext ctx, Spawn[][] transitionFormation) {
		this.ctx = ctx;
		this.transitionFormation = transitionFormation;
	}

	public override void Start() {
		if (formation != null) {
            ProcessMovementToFormation();	
        } else {
            ProcessCorridorTransition();
        }

		// Added after any queued move steps. If no hero was sent, liveHeroes is empty and the
		// condition already holds.
		Add(new ActionTrigger( () => liveHeroes.Count == 0 ));

		base.Start();
	}

	private void ProcessMovementToFormation() {
		speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 7f);

		var resolver = ctx.processes.Get<ActorsResolver>();
		
		// Spawns tagged Hero1 to Hero4 sit at indexes 0 to 3. A tag missing from the formation
		// leaves null there, and the hero in that slot is not moved.
		var heroSpawns = new List<Spawn> {
			formation.FirstOrDefault(i => i.tags.Contains("Hero1")),
			formation.FirstOrDefault(i => i.tags.Contains("Hero2")),
			formation.FirstOrDefault(i => i.tags.Contains("Hero3")),
			formation.FirstOrDefault(i => i.tags.Contains("Hero4")),
		};

		resolver.events.OnMoveFinished += Handle_ActorFinishedMoving;

		IList<Actor> heroes = resolver.allHeroes;
		foreach (var hero in heroes) {
			// Slots are 1-based: a hero in slot 2 gets index 1, which is the spawn tagged Hero2.
			var index = resolver.SlotByActor(hero) - 1;
			if (index < heroSpawns.Count && heroSpawns[index] != null) {
				if (force) {
					SendHeroByFixedPath( hero, heroSpawns[index] );					
				} else {
					SendHero(hero, heroSpawns[index], heroes);
				}                
			}
		}
	}

	private void ProcessCorridorTransition() {
		speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 12.5f);

		var heroSpawns = new List<Spawn[]> {
			transitionFormation[ 0 ], // Hero 1
			transitionFormation[ 1 ], // Hero 2
			transitionFormation[ 2 ], // Hero 3
			transitionFormation[ 3 ], // Hero 4
		};

		var resolver = ctx.processes.Get<ActorsResolver>();		
		resolver.events.OnMoveFinished += Handle_ActorFinishedMoving;

		IList<Actor> heroes = resolver.allHeroes;
		foreach (var hero in heroes) {
			var index = resolver.SlotByActor(hero) - 1;
			// Each hero follows its own spawn array as a multi-point path.
			if (index < heroSpawns.Count) {
				SendHeroByFixedPath( hero, heroSpawns[index] );									
			}
		}
	}

	/// <summary>
	/// Forced moves are issued right away, while SendHero queues its move as sequence steps.
	/// </summary>
	private void SendHeroByFixedPath(Actor hero, List<Vector2> path) {
		if (hero != null && hero.isAlive) {
			hero.GetState().underControl = true;
			hero.GetState().confMgr.AddModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
			hero.GetAutopilot().ForceMove(path);
			liveHeroes.Add(hero);
		}
	}

	private void SendHeroByFixedPath(Actor hero, Spawn[] spawns) {		
		var path = new List<Vector2>();
		foreach (var s in spawns) {
			var p = s.GetCfg().location.position;
			// Paths lie on the ground plane, so each spawn's x and z become the Vector2.
			path.Add( new Vector2( p.x, p.z ));
		}		
		SendHeroByFixedPath( hero, path );
	}

	private void SendHeroByFixedPath(Actor hero, Spawn spawn) {
		var path = new List<Vector2>();
		var p = spawn.GetCfg().location.position;
		path.Add( new Vector2( p.x, p.z ));
		SendHeroByFixedPath( hero, path );
	}

	private void SendHero(Actor hero, Spawn target, IList<Actor> heroes) {
		if (hero != null && hero.isAlive) {
			hero.GetState().underControl = true;
			hero.GetState().confMgr.AddModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
			// The delay and the move call are queued on the sequence rather than run here, and
			// each hero contributes its own 0.1 s delay.
			Add(new ActionDelaySec(0.1f));
			Add(new ActionCall(() => {
				hero.GetAutopilot().Move(target.GetCfg().location.position);
			}));
			liveHeroes.Add(hero);
		}
	}

	protected override void Release() {
		ctx.processes.Get<ActorsResolver>().events.OnMoveFinished -= Handle_ActorFinishedMoving;
		base.Release();
	}

	void Handle_ActorFinishedMoving(Actor hero) {
		// Fires for any actor that finishes moving. Removing an actor that is not in the list
		// leaves it unchanged.
		liveHeroes.Remove(hero);
		if (hero != null && hero.isAlive) {
			hero.GetState().confMgr.RemoveModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
		}
	}
}
