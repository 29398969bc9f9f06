/*
 * Drives one computer-controlled tank by splitting work between slow scoring loops and per-frame
 * action. After a short randomised delay, LateInit builds the teammate list and starts three
 * repeating coroutines. CalcBehaviour scores five behaviours every 2 seconds, CheckTarget
 * refreshes the enemies to shoot every second, and CheckMovePosition turns the current behaviour
 * into a destination every 0.3 seconds. The scoring methods also leave targets, positions and a
 * bush in shared fields that the later loops read. Each frame, Update steers along a NavMesh path
 * toward that destination, then tries the basic weapon, the ability and the ultimate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using Game.Unit;

namespace Game.AI
{
	public class TankDuelist2 : Bot
	{
		/// <summary>
		/// Last known centre of the shooting target, refreshed by CheckTarget while the target is
		/// set.
		/// </summary>
		private Vector3 targetPosition;
		/// <summary>
		/// Closest worthwhile enemy within 22 units, chosen by FindEnemy; used as the fallback aim
		/// in GetAttackDirection.
		/// </summary>
		private UnitController target;
		private enum BehaviourState { AggressiveAttack, DefendObjective, Ambush, Retreat, HealthRun }
		/// <summary>
		/// Scores written by CalcBehaviour on each pass; the highest positive score picks the next
		/// behaviour.
		/// </summary>
		private Dictionary<BehaviourState, float> calcBehaviourWeights;
		private BehaviourState currentBehaviour;
		private Vector3 objectivePosition;
		/// <summary>
		/// Enemy to attack while defending, such as a crystal carrier; cleared whenever it stops
		/// being visible.
		/// </summary>
		private UnitController objectiveUnit;
		private UnitController aggressiveTarget;
		private Vector3 objectiveUnitPosition;
		private Vector3 aggressiveTargetPosition;
		/// <summary>
		/// Keeps the last heal pack chosen, so HealthRun still has a destination when no pack is
		/// currently picked.
		/// </summary>
		private Vector3 healPackPosition;
		/// <summary>
		/// Bush chosen by CalcAmbush, or null when no bush qualifies; Ambush movement is skipped
		/// while it is null.
		/// </summary>
		private Collider bushCollider;

		/// <summary>
		/// Teammates only; LateInit leaves this bot's own unit out.
		/// </summary>
		private List<UnitController> team;

		/// <summary>
		/// Current destination; Move steers toward it every frame and CheckMovePosition rewrites
		/// it.
		/// </summary>
		private Vector3 movePosition;
		private int teamId;
		private int enemyTeamId;

		/// <summary>
		/// Stays false until LateInit has built the team list and started the loops, so Update does
		/// not act on unset state.
		/// </summary>
		private bool ready;

		public override void Init(UnitObject unit, MapInfo mapInfo)
		{
			// The weight dictionary gets one entry per BehaviourState at 0, so CalcBehaviour can
			// assign and subtract by key without checking.
			base.Init(unit, mapInfo);
			calcBehaviourWeights = new Dictionary<BehaviourState, float>();
			var behaviours = Enum.GetValues(typeof(BehaviourState));
			foreach (var behaviour in behaviours)
			{
				calcBehaviourWeights.Add(((BehaviourState)behaviour), 0);
			}
			ready = false;
			StartCoroutine(LateInit());
		}
        protected override Vector3 MoveDirection()
        {
			return moveDirection;
        }

        private IEnumerator LateInit()
		{
			// Waiting one frame and then a random 0.1 to 0.5 seconds spreads out the start of the
			// loops for bots created together.
			yield return null;
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
			teamId = unit.UnitController.Team;

			// With two teams the enemy id is the other of 0 and 1; on other maps it is -1.
			if (mapInfo as MapInfoTwoTeams) enemyTeamId = teamId == 0 ? 1 : 0;
			else enemyTeamId = -1;

			team = new List<UnitController>();
			for (int i = 0; i < GameInfo.Units.Count; i++)
			{
				if (GameInfo.Units[i] != unit && GameInfo.Units[i].UnitController.Team == teamId)
				{
					team.Add(GameInfo.Units[i].UnitController);
				}
			}
			// The bot starts in HealthRun with no repeat count; the first CalcBehaviour pass
			// replaces this straight away.
			currentBehaviour = BehaviourState.HealthRun;
			behaviourRepeat = 0;

			// The three loops run at different rates: behaviour every 2 s, target every 1 s,
			// destination every 0.3 s. Each starts with an immediate call.
			calcBehaviourCoroutine = StartCoroutine(LoopWithDelay(CalcBehaviour, 2));
			checkTargetCoroutine = StartCoroutine(LoopWithDelay(CheckTarget, 1));
			checkPositionCoroutine = StartCoroutine(LoopWithDelay(CheckMovePosition, 0.3f));

			// holdShield counts down in seconds; a positive value means the shield is still being
			// held.
			holdShield = 0;

			ready = true;
		}

		private void Update()
		{
			// The shield is released only in the one frame where the countdown crosses zero. This
			// runs before the ready and alive checks, so a held shield is still released while the
			// bot is inactive or dead.
			if (holdShield > 0 && holdShield <= Time.deltaTime)
			{
				unit.WeaponController.PrepareWeapon(Weapon.Purpose.Ability, false);
			}
			holdShield -= Time.deltaTime;

			if (!ready) return;
			if (!unit.UnitController.IsActive || !unit.UnitController.IsAlive) return;
			Action();
		}

        private Coroutine calcBehaviourCoroutine;
        private Coroutine checkTargetCoroutine;
        private Coroutine checkPositionCoroutine;

        private Vector3 moveDirection;
		private int behaviourRepeat;
		private bool ambushSearch;
        private float ambushSearchTimer;
        private float ambushSearchPositionTimer;
        private Vector3 ambushSearchPosition;
        private float holdShield;

        private void Action()
		{
			Move();
			Attack();
			UseAbility();
            UseUlt();
		}
		/// <summary>
		/// Stops within about 0.71 units of the destination (squared distance 0.5). Otherwise it
		/// steers toward the next corner of a fresh NavMesh path.
		/// </summary>
		private void Move()
		{
			if ((unit.UnitController.Center - movePosition).sqrMagnitude < 0.5f)
            {
				moveDirection = Vector3.zero;
				return;
            }

			NavMeshPath navMeshPath = new NavMeshPath();
			Vector3 fixedMovePosition;

			NavMeshHit targetHit;
			// The destination is snapped to the nearest NavMesh point within 2 units. If no point
			// is that close, the raw position is used and path finding may fail.
			bool foundTarget = NavMesh.SamplePosition(movePosition, out targetHit, 2f, NavMesh.AllAreas);
			if (foundTarget)
			{
				fixedMovePosition = targetHit.position;
			}
			else
			{
				fixedMovePosition = movePosition;
			}

			if (NavMesh.CalculatePath(unit.UnitController.Center, fixedMovePosition, NavMesh.AllAreas, navMeshPath))
			{
				// Corner 0 is the bot's own position, so corner 1 is the first waypoint to head
				// for. A one-corner path falls back to corner 0.
				moveDirection = (navMeshPath.corners[navMeshPath.corners.Length > 1 ? 1 : 0] - unit.UnitController.Center).normalized;
			}
			else
			{
				moveDirection = Vector3.zero;
			}
		}
		/// <summary>
		/// Fires only when the chosen target is inside basic weapon range. Firing waits while a
		/// shield is held, but the aim still follows the target.
		/// </summary>
		private void Attack()
		{
			Vector3 attackDirection;
			if (GetAttackDirection(out attackDirection))
            {
				if (attackDirection.magnitude < unit.WeaponController.Weapons[Weapon.Purpose.Basic].Range)
				{
					unit.WeaponController.AimDirection = attackDirection;
					if (holdShield <= 0) unit.WeaponController.Shoot(Weapon.Purpose.Basic, attackDirection);
				}
			}
		}
		/// <summary>
		/// Aim priority is the aggressive target during AggressiveAttack, then the objective unit
		/// during DefendObjective, then the general target. When none is alive it returns false and
		/// the direction stays the bot's forward vector.
		/// </summary>
		private bool GetAttackDirection(out Vector3 direction)
        {
			bool avaible = false;
			direction = unit.UnitController.transform.forward;

			if (currentBehaviour == BehaviourState.AggressiveAttack && aggressiveTarget != null && aggressiveTarget.IsAlive)
			{
				direction = aggressiveTarget.Center - unit.UnitController.Center;
				avaible = true;
			}
			if (currentBehaviour == BehaviourState.DefendObjective && objectiveUnit != null && objectiveUnit.IsAlive)
			{
				direction = objectiveUnit.Center - unit.UnitController.Center;
				avaible = true;
			}
			if (!avaible && target != null && target.IsAlive)
			{
				direction = target.Center - unit.UnitController.Center;
				avaible = true;
			}

			return avaible;
		}
		private void UseAbility()
		{
			// Continues only when GetCooldown for the ability reports at least 1.
			if (unit.WeaponController.GetCooldown(Weapon.Purpose.Ability) < 1)
				return;
			if (unit.WeaponController.Weapons[Weapon.Purpose.Ability].Name == "healing" || unit.WeaponController.Weapons[Weapon.Purpose.Ability].Name == "Shield")
			{
				bool usageNeed = false;
				// Support is needed when the bot is below 60% health, or when a teammate below 60%
				// is within about 7.07 units (squared distance 50).
				if (unit.UnitController.HealthAmount < 0.6f)
				{
					usageNeed = true;
				}
				else
				{
					for (int i = 0; i < team.Count; i++)
					{
						if (team[i].HealthAmount < 0.6f)
						{
							if ((unit.UnitController.Center - team[i].Center).sqrMagnitude < 50f)
							{
								usageNeed = true;
								break;
							}
						}
					}
				}
				// There is a 10% chance per frame, so a need is usually acted on within a few
				// frames rather than at once.
				if (usageNeed && UnityEngine.Random.value < 0.1f)
				{
					if(unit.WeaponController.Weapons[Weapon.Purpose.Ability].Name == "Shield")
                    {
						unit.WeaponController.PrepareWeapon(Weapon.Purpose.Ability, true);
						// The shield stays raised for 2 to 10 seconds; Update lowers it when
						// holdShield runs out, and Attack and UseUlt hold fire until then.
						holdShield = UnityEngine.Random.Range(2f, 10f);
                    }
					else
                    {
						unit.WeaponController.Shoot(Weapon.Purpose.Ability, unit.WeaponController.AimDirection);
					}
				}
			}
			else
			{
				Vector3 attackDirection;
				// Other abilities get a 5% chance per frame, and fire only at a target within the
				// ability's range.
				if (UnityEngine.Random.value < 0.05f)
				{
					if (GetAttackDirection(out attackDirection))
					{
						if (attackDirection.magnitude < unit.WeaponController.Weapons[Weapon.Purpose.Ability].Range)
						{
							unit.WeaponController.AimDirection = attackDirection;
							unit.WeaponController.Shoot(Weapon.Purpose.Ability, attackDirection);
						}
					}
				}
			}
        }
		private void UseUlt()
        {
			Vector3 attackDirection;

			if (unit.WeaponController.GetCooldown(Weapon.Purpose.Ultimate) < 1)
				return;

			// The ultimate gets a 1% chance per frame once ready, and fires only within its range
			// and while no shield is held.
			if (UnityEngine.Random.value < 0.01f)
			{
				if (GetAttackDirection(out attackDirection))
				{
					if (attackDirection.magnitude < unit.WeaponController.Weapons[Weapon.Purpose.Ultimate].Range)
					{
						unit.WeaponController.AimDirection = attackDirection;
                        if (holdShield <= 0) unit.WeaponController.Shoot(Weapon.Purpose.Ultimate, attackDirection);
					}
				}
			}
        }
		/// <summary>
		/// Each Calc method also stores side results (objectivePosition, objectiveUnit,
		/// healPackPosition, aggressiveTarget, bushCollider) that CheckMovePosition and
		/// GetAttackDirection read until the next pass.
		/// </summary>
		private void CalcBehaviour()
        {
			calcBehaviourWeights[BehaviourState.DefendObjective] = CalcObjectiveBehaviour();
			calcBehaviourWeights[BehaviourState.HealthRun] = CalcHealthBehaviour();
			calcBehaviourWeights[BehaviourState.AggressiveAttack] = CalcAggressiveAttack();
			calcBehaviourWeights[BehaviourState.Ambush] = CalcAmbush();
			calcBehaviourWeights[BehaviourState.Retreat] = CalcRetreat();

			// This is a repeat penalty: each consecutive pick of Ambush, Retreat or
			// AggressiveAttack lowers its score by 0.1 more. For example, Ambush at 0.6 after
			// three picks in a row scores 0.6 - 0.3 = 0.3.
			if (currentBehaviour != BehaviourState.HealthRun && currentBehaviour != BehaviourState.DefendObjective)
            {
				calcBehaviourWeights[currentBehaviour] -= 0.1f * behaviourRepeat;
			}

			// Only scores above 0 can win; if every score is 0 or less, the bot falls back to
			// DefendObjective.
			var best = BehaviourState.DefendObjective;
			float bestWeight = 0;
			foreach (var d in calcBehaviourWeights)
			{
				if (d.Value > bestWeight)
				{
					best = d.Key;
					bestWeight = d.Value;
				}
			}
			if(best == currentBehaviour && currentBehaviour != BehaviourState.HealthRun && currentBehaviour != BehaviourState.DefendObjective)
            {
				behaviourRepeat += 1;
            }
			else
            {
				behaviourRepeat = 0;
			}
			currentBehaviour = best;
			// While in Ambush, the choice between searching (70%) and waiting in the bush is
			// redrawn at most once every 15 seconds.
			if(currentBehaviour == BehaviourState.Ambush && Time.timeSinceLevelLoad - ambushSearchTimer > 15)
            {
				ambushSearch = UnityEngine.Random.value > 0.3f;
				ambushSearchTimer = Time.timeSinceLevelLoad;
			}
			Debug.Log(unit.UnitController.Name + " is " + currentBehaviour + " with " + bestWeight.ToString("F2"));
		}
		/// <summary>
		/// Scores defending or advancing the mode's objective and sets objectivePosition, and
		/// objectiveUnit where there is one. Each map type has its own rules; maps of other types
		/// score 0.
		/// </summary>
		private float CalcObjectiveBehaviour()
        {
			float resultWeight = 0;
			objectiveUnit = null;
			MapInfoTDM tdm = mapInfo as MapInfoTDM;
			if (tdm != null)
            {
				var enemies = VisibilityController.GetTeamVisible(teamId);
				int bestEnemyIndex = -1;
				// The enemy picked is the one within 30 units with the smallest distance times
				// health fraction, so near and hurt enemies come first.
				float bestEnemyWeight = 1000f;
				Vector3 bestEnemyOffset = Vector3.zero;
				for (int i = 0; i < enemies.Count; i++)
				{
					var offset = enemies[i].UnitController.Center - unit.UnitController.Center;
					float distance = offset.magnitude;
					if(distance < 30f && distance * enemies[i].UnitController.HealthAmount < bestEnemyWeight)
                    {
						bestEnemyWeight = distance * enemies[i].UnitController.HealthAmount;
						bestEnemyIndex = i;
						bestEnemyOffset = offset;
					}
				}
				if (bestEnemyIndex >= 0)
				{
					objectivePosition = enemies[bestEnemyIndex].UnitController.Center;
					resultWeight += ((1 - bestEnemyWeight) * 80f) / 100f;
				}
				else
				{
					objectivePosition = mapInfo.Center;
					bestEnemyOffset = objectivePosition - unit.UnitController.Center;
                }

                float guardSpace = unit.WeaponController.Weapons[Weapon.Purpose.Basic].Range / 2f;
                // The guard spot is half the basic weapon range short of the enemy, or of the map
                // centre, along the line from the bot. It is then shifted by 0.5 to 1.5 times that
                // amount, with a random sign, on each of x and z.
                objectivePosition = objectivePosition - bestEnemyOffset.normalized * guardSpace + new Vector3(UnityEngine.Random.Range(guardSpace * 0.5f, guardSpace * 1.5f) * (UnityEngine.Random.value > 0.5f ? 1 : -1), 0, UnityEngine.Random.Range(guardSpace * 0.5f, guardSpace * 1.5f) * (UnityEngine.Random.value > 0.5f ? 1 : -1));
                // The score is at least 0.4, plus 0.1 per teammate scaled by that teammate's
                // health. Three full-health teammates give at least 0.7.
                resultWeight = Mathf.Max(resultWeight, 0.4f);
				for (int i = 0; i < team.Count; i++)
				{
					resultWeight += team[i].HealthAmount * 0.1f;
				}
				return resultWeight;
			}
			MapInfoCrystals crystals = mapInfo as MapInfoCrystals;
			if(crystals != null)
            {
				// The crystal objective is dropped entirely once the team has more than 10 and
				// leads the enemy team.
				if(crystals.TeamScore[teamId] > 10 && crystals.TeamScore[teamId] > crystals.TeamScore[enemyTeamId])
				{
					return 0;
				}
				int localUnitScore = crystals.UnitsWithCrystals[unit.UnitController];
				int enemyUnitScore = 0;
				// The enemy unit carrying the most crystals becomes the objective. Carrying more
				// raises the score by 0.1 per crystal, while crystals the bot carries lower it by
				// 0.1 each. An enemy with 6 and self with 2 give 0.4.
				for (int i = 0; i < GameInfo.Units.Count; i++)
				{
					if (GameInfo.Units[i].UnitController.Team == teamId) continue;
					if(crystals.UnitsWithCrystals[GameInfo.Units[i].UnitController] > enemyUnitScore)
					{
						objectiveUnit = GameInfo.Units[i].UnitController;
						enemyUnitScore = crystals.UnitsWithCrystals[objectiveUnit];
						objectivePosition = objectiveUnit.Center;
					}
				}
				if (enemyUnitScore == 0)
				{
					objectiveUnit = null;
					objectivePosition = unit.UnitController.Center;
				}
				resultWeight += enemyUnitScore / 10f;
				resultWeight -= localUnitScore / 10f;

				int crystalPointIndex = -1;
				float crystalPointWeight = 0;
				float bestCrystalDistanceSquare = 0;
				for (int j = 0; j < crystals.Crystals.Count; j++)
				{
					// A crystal's bonus starts at 1 and grows by up to 0.3 for each other crystal
					// within 20 units, scaled by their squared distance over 400.
					float crystalToWeight = 1;
					float unitToDistanSquare = (unit.UnitController.Center - crystals.Crystals[j].transform.position).sqrMagnitude;

					for (int i = 0; i < crystals.Crystals.Count; i++)
                    {
						if (j == i) continue;
						float crystalToCrystalDistanceSquare = (crystals.Crystals[i].transform.position - crystals.Crystals[j].transform.position).sqrMagnitude;
						if(crystalToCrystalDistanceSquare < 20f * 20f)
						{
							crystalToWeight += crystalToCrystalDistanceSquare / (20f * 20f) * 0.3f;
						}
					}
					float crystalPointCrystalsWeight = 0f;
					// The distance factor is 0.9 within about 3.16 units (squared distance 10) and
					// 1 - d²/100 out to 10 units; a crystal 5 units away gets 0.75. Crystals
					// farther than 10 units score 0.
					if(unitToDistanSquare < 10f)
                    {
						crystalPointCrystalsWeight = 0.9f;
                    }
					else if (unitToDistanSquare < 10f * 10f)
					{
						crystalPointCrystalsWeight = (10f * 10f - unitToDistanSquare) * 0.01f;
					}
					crystalPointCrystalsWeight *= crystalToWeight;

					if (crystalPointCrystalsWeight > crystalPointWeight)
					{
						bestCrystalDistanceSquare = unitToDistanSquare;
						crystalPointWeight = crystalPointCrystalsWeight;
						crystalPointIndex = j;
					}
				}
				bool pickupBias = true;
				if(crystalPointIndex >= 0)
                {
					for (int j = 0; j < team.Count; j++)
					{
						// The crystal is left alone when any teammate is closer to it than this
						// bot.
						if ((team[j].Center - crystals.Crystals[crystalPointIndex].transform.position).sqrMagnitude < bestCrystalDistanceSquare)
						{
							pickupBias = false;
							break;
						}
					}
				}
				if (pickupBias && crystalPointIndex >= 0)
				{
                    resultWeight += Mathf.Min(crystalPointWeight, 1f);
                    objectivePosition = crystals.Crystals[crystalPointIndex].transform.position;
				}
				// When the score is under 0.4, the bot instead guards the teammate with the most
				// crystals, adding 0.1 plus 0.05 per crystal. With no carrier it guards the
				// crystal spawner, standing half the basic range short of it with up to that much
				// random offset.
				if (resultWeight < 0.4f)
				{
					resultWeight = 0.4f;
					int bestTeamIndex = -1;
					int bestTeamScore = 0;
					for (int i = 0; i < team.Count; i++)
					{
						if (crystals.UnitsWithCrystals[team[i]] > bestTeamScore)
						{
							bestTeamIndex = i;
							bestTeamScore = crystals.UnitsWithCrystals[team[i]];
						}
					}
					if (bestTeamIndex >= 0)
					{
						objectivePosition = team[bestTeamIndex].Center;
						resultWeight += 0.1f + 0.05f * bestTeamScore;
					}
					else
					{
						objectivePosition = crystals.CrystalSpawnerPosition;
					}

					Vector3 directionToObjective = objectivePosition - unit.UnitController.Center;
					float guardSpace = unit.WeaponController.Weapons[Weapon.Purpose.Basic].Range / 2f;

					objectivePosition = objectivePosition - directionToObjective.normalized * guardSpace + new Vector3(UnityEngine.Random.Range(-guardSpace, guardSpace), 0, UnityEngine.Random.Range(-guardSpace, guardSpace));
                }
				return resultWeight;
			}
            MapInfoPoint point = mapInfo as MapInfoPoint;
			if(point != null)
            {
                // The base score is 0.15. Another 0.4 is added when the team does not control the
                // point; the goal then sits near the point at the bot's own height.
                resultWeight = 0.15f;
                if (point.PointControlled != teamId)
                {
                    objectivePosition = point.HoldPoint.transform.position;
                    objectivePosition.y = unit.UnitController.Center.y;
                    Vector3 directionToObjective = objectivePosition - unit.UnitController.Center;
                    float guardSpace = unit.WeaponController.Weapons[Weapon.Purpose.Basic].Range / 2f;

                    objectivePosition = objectivePosition - directionToObjective.normalized * guardSpace + new Vector3(UnityEngine.Random.Range(-guardSpace, guardSpace), 0, UnityEngine.Random.Range(-guardSpace, guardSpace));
					resultWeight += 0.4f;
                }
				// ClosestPoint returns the position itself when it is inside the collider, so a
				// squared distance under 0.5 means standing on the point. The extra 0.3 applies
				// when no teammate is on the point, or only this bot is, and no teammate is nearer
				// the point than the bot.
				if (point.TeamsOnPoint[teamId] == 0 || (point.TeamsOnPoint[teamId] == 1 && (point.HoldPoint.ClosestPoint(unit.UnitController.Center) - unit.UnitController.Center).sqrMagnitude < 0.5f))
				{
					float closestValue = (point.HoldPoint.ClosestPoint(unit.UnitController.Center) - unit.UnitController.Center).sqrMagnitude;
					bool better = true;
					for (int i = 0; i < team.Count; i++)
					{
						if ((point.HoldPoint.ClosestPoint(team[i].Center) - team[i].Center).sqrMagnitude < closestValue)
						{
							better = false;
							break;
						}
					}
					if (better)
                    {
						resultWeight += 0.3f;
                    }
                }
				return resultWeight;
			}
			return 0;
		}
		/// <summary>
		/// Returns 0 above 80% health. Otherwise it picks the nearest active heal pack with no unit
		/// from the visibility list near it, and scales the need by distance.
		/// </summary>
		private float CalcHealthBehaviour()
        {
			if (unit.UnitController.HealthAmount > 0.8) return 0;
			float result = 0;
			bool hasHealth = false;
			float bestHealthDistSQ = 1000000;
			for (int i = 0; i < mapInfo.CollectablePlaces.Length; i++)
			{
				if (mapInfo.CollectablePlaces[i].Object.isActiveAndEnabled)
				{
					bool visibleByTeam = false;
					var teamUnits = VisibilityController.GetTeamVisible(teamId);
					var offset = mapInfo.CollectablePlaces[i].transform.position - unit.UnitController.Center;
					for (int j = 0; j < teamUnits.Count; j++)
					{
						var offsetHP = mapInfo.CollectablePlaces[i].transform.position - teamUnits[j].UnitController.Center;
						float distanceSM = offsetHP.sqrMagnitude;
						// A pack counts as covered when a listed unit is within 5 units of it, or
						// within 10 units with a positive enough dot product against the bot's
						// offset.
						if (distanceSM < 5 * 5)
						{
							visibleByTeam = true;
							break;
						}
						if (distanceSM < 10 * 10 && Vector3.Dot(offset, offsetHP) > 0.2f)
						{
							visibleByTeam = true;
							break;
						}
					}
					if (!visibleByTeam && offset.sqrMagnitude < bestHealthDistSQ)
					{
						bestHealthDistSQ = offset.sqrMagnitude;
						healPackPosition = mapInfo.CollectablePlaces[i].transform.position;
						hasHealth = true;
					}
				}
			}
			if (hasHealth)
			{
				bestHealthDistSQ = Mathf.Sqrt(bestHealthDistSQ);
				// Need is (0.8 - health) * 1.25, so 40% health gives 0.5. It stays at full value
				// up to 15 units, then scales by (100 - d) / 85: at 30 units 0.5 becomes about
				// 0.41. At 50 units or more the score drops to 0.
				result = ((0.8f - unit.UnitController.HealthAmount) * 1.25f);
				if (bestHealthDistSQ < 15f)
				{
					return result;
				}
				else if (bestHealthDistSQ < 50f)
				{
					return result * (100f - bestHealthDistSQ) / 85f;
				}
				else
				{
					return 0;
				}
			}
			return 0;
		}
		/// <summary>
		/// For each visible enemy it sums the health of its group: that enemy plus others within 10
		/// units of it, or within 50 units and in roughly the same direction from the bot (cosine
		/// above 0.3). The weakest group becomes aggressiveTarget.
		/// </summary>
		private float CalcAggressiveAttack()
		{
			aggressiveTarget = null;
			var enemies = VisibilityController.GetTeamVisible(teamId);
			float bestTargetWeight = 100;
			for (int i = 0; i < enemies.Count; i++)
			{
				int teamNear = 1;
				float hp = enemies[i].UnitController.HealthAmount;
				Vector3 offseti = enemies[i].UnitController.Center - unit.UnitController.Center;
				for (int j = 0; j < enemies.Count; j++)
				{
					if (i == j) continue;
					float distanceSq = (enemies[j].UnitController.Center - enemies[i].UnitController.Center).sqrMagnitude;
					if (distanceSq < 10f * 10f)
					{
						teamNear += 1;
						hp += enemies[j].UnitController.HealthAmount;
					}
					else if (distanceSq < 50f * 50f)
					{
						var offsetj = enemies[j].UnitController.Center - unit.UnitController.Center;
						if (Vector3.Dot(offseti.normalized, offsetj.normalized) > 0.3f)
						{
							teamNear += 1;
							hp += enemies[j].UnitController.HealthAmount;
						}
					}
				}
				// Groups of one or two count once; larger groups are scaled by half their size, so
				// three units count 1.5 times.
				float currentweight = hp * Math.Max(teamNear * 0.5f, 1f);
				if (currentweight < bestTargetWeight)
				{
					bestTargetWeight = currentweight;
					aggressiveTarget = enemies[i].UnitController;
				}
			}
			// Attacking scores only when the group's weight is no more than the bot's own health.
			// With own health 1.0 against a lone enemy at 0.36, the score is √0.64 = 0.8. With no
			// enemies the weight stays 100 and the score is 0.
			if (unit.UnitController.HealthAmount > 0 && bestTargetWeight <= unit.UnitController.HealthAmount)
			{
				return Mathf.Sqrt((unit.UnitController.HealthAmount - bestTargetWeight) / unit.UnitController.HealthAmount);
			}
			return 0;
		}
        private float CalcAmbush()
        {
			// An ambush is pointless once the bot is visible and seen by someone, so the score is
			// 0.
			if (unit.UnitController.IsVisible && VisibilityController.GetPersonalVisible(unit).Count > 0)
				return 0;
			bushCollider = null;
			float resultAmbushWieght = 0;
			var buhesAround = mapInfo.Bushes;
			var enemyToCenter = mapInfo.Center - mapInfo.GetRespPoints(enemyTeamId)[0].position;
			for (int i = 0; i < buhesAround.Length; i++)
			{
				var directionToCenter = mapInfo.Center - buhesAround[i].ClosestPoint(mapInfo.Center);
				// This is the bush's distance to the map centre as a fraction of the enemy spawn's
				// distance to it. Bushes at 0.8 or more are skipped, as are bushes not on the
				// enemy spawn's side of the centre (cosine under 0.1).
				float toCenter = directionToCenter.magnitude / enemyToCenter.magnitude;
				if (toCenter >= 0.8f) continue;
				var cos = Vector3.Dot(enemyToCenter.normalized, directionToCenter.normalized);
				if (cos < 0.1f) continue;
				// The weight is 1 up to 0.2 of the way, then falls linearly to 0 at 0.8. It is
				// then scaled from about 0.5 at cosine 0.1 to about 1.0 at cosine 1. The final 0.8
				// factor caps the ambush score near 0.8.
				float bushWeight = toCenter < 0.2f ? 1.0f : (0.8f - toCenter) * 1.667f;
				bushWeight *= cos * 0.554f + 0.445f;
				if (bushWeight > resultAmbushWieght)
				{
					resultAmbushWieght = bushWeight;
					bushCollider = buhesAround[i];
				}
			}
			return resultAmbushWieght * 0.8f;
		}
		private float CalcRetreat()
        {
			var enemies = VisibilityController.GetTeamVisible(teamId);
			if (enemies.Count == 0)
				return 0;
			// Own strength counts this bot plus teammates within 10 units. Enemy strength counts
			// visible enemies within 30 units, with full distance weight inside 10 units, falling
			// linearly to 0 at 30.
			int teamNear = 1;
			float hp = unit.UnitController.HealthAmount;
			for (int i = 0; i < team.Count; i++)
			{
				if (team[i] == unit.UnitController) continue;
				if ((unit.UnitController.Center - team[i].Center).sqrMagnitude < 10 * 10)
				{
					teamNear += 1;
					hp += team[i].HealthAmount;
				}
			}
			int nearEnemies = 0;
			float enemiesHp = 0;
			float distanceWeight = 0;
			for (int i = 0; i < enemies.Count; i++)
			{
				var offset = enemies[i].UnitController.Center - unit.UnitController.Center;
				float enemyToDistance = offset.magnitude;
				if(enemyToDistance < 30)
				{
					nearEnemies += 1;
					enemiesHp += enemies[i].UnitController.HealthAmount;
					distanceWeight = enemyToDistance < 10 ? 1f : (30f - enemyToDistance) / 20f;
				}
			}
			if (nearEnemies == 0)
				return 0;
			float rawWeight = enemiesHp * Math.Max(nearEnemies * 0.5f, 1f) * distanceWeight;
			float rawTeamWeight = hp * Math.Max(teamNear * 0.5f, 1f);
			// Scaled enemy strength over own strength, capped at 1. Two full-health enemies at 8
			// units against a lone bot at 0.5 health give 2 * 0.35 / 0.5 = 1.4, so 1.
			float weight = Mathf.Min(rawWeight * 0.35f / rawTeamWeight, 1f);
			var crystals = mapInfo as MapInfoCrystals;
			if(crystals)
            {
				int pointCrystals = crystals.UnitsWithCrystals[unit.UnitController];
				// Carried crystals add c / max(12, 1.2c): 6 crystals add 0.5, and the bonus
				// approaches about 0.83 for large counts.
				return weight + pointCrystals / Mathf.Max(12, pointCrystals * 1.2f);
			}
			else
            {
				return weight;
			}
		}
		/// <summary>
		/// Visibility and range checks drop stale targets first, and the last seen positions of
		/// targets still seen are recorded. FindEnemy's choice, when it has one, then replaces the
		/// general target.
		/// </summary>
		private void CheckTarget()
		{
			var enemies = VisibilityController.GetTeamVisible(teamId);
			bool targetVisisble = false;
			bool agressiveVisisble = false;
			bool objectiveVisisble = false;
			float targetToRange = 0;
			for (int i = 0; i < enemies.Count; i++)
			{
				UnitController cunit = enemies[i].UnitController;
				if (cunit == null || !cunit.IsAlive) continue;
				if (enemies[i].UnitController == target)
				{
					targetVisisble = true;
					targetToRange = (enemies[i].UnitController.Center - unit.UnitController.Center).magnitude;
				}
				if (enemies[i].UnitController == aggressiveTarget)
				{
					agressiveVisisble = true;
					aggressiveTargetPosition = aggressiveTarget.Center;
				}
				if (enemies[i].UnitController == objectiveUnit)
				{
					objectiveVisisble = true;
					objectiveUnitPosition = objectiveUnit.Center;
				}
			}
			if (!targetVisisble || targetToRange > 22) target = null;
			if (!agressiveVisisble) aggressiveTarget = null;
			if (!objectiveVisisble) objectiveUnit = null;

			var newTarget = FindEnemy(enemies);
			if (newTarget != null) target = newTarget.UnitController;
			if (target != null) targetPosition = target.Center;
		}
		private UnitObject FindEnemy(List<UnitObject> enemies)
		{
			if (enemies == null || enemies.Count == 0) return null;
			float weightTarget = 0;
			int indexOfWeightTarget = -1;

			for (int i = 0; i < enemies.Count; i++)
			{
				float distance = (unit.UnitController.Center - enemies[i].UnitController.Center).magnitude;
				if (distance > 22) continue;
				// The weight falls with the square root of distance. It is 1 at 0 units (√50 ≈
				// 7.071) and about 0.34 at the 22-unit limit, and is doubled for an enemy at zero
				// health. An enemy at 9 units with half health scores about 0.576 * 1.5 = 0.86.
				float weight = (7.071f - Mathf.Sqrt(distance)) * 0.1414f;
				weight = weight * (2 - enemies[i].UnitController.HealthAmount);

				if (weight > weightTarget)
				{
					weightTarget = weight;
					indexOfWeightTarget = i;
				}
			}
			if (indexOfWeightTarget == -1) return null;
			return enemies[indexOfWeightTarget];
		}
		/// <summary>
		/// Turns the current behaviour into movePosition. When there is none, or the bot is already
		/// within 1 unit of it, FindWalkPosition picks a position to idle around.
		/// </summary>
		private void CheckMovePosition()
		{
			Vector3 testPosition;
			bool hasPosition = false;
			switch (currentBehaviour)
			{
				case BehaviourState.Ambush:
					if (bushCollider != null)
					{
						if (ambushSearch)
                        {
							if(Time.timeSinceLevelLoad - ambushSearchPositionTimer > 15)
                            {
								// A search point is redrawn every 15 seconds within 0.4 of the
								// centre-to-enemy-spawn distance, around the midpoint between the
								// map centre and the enemy spawn.
								var centerToEnemy = mapInfo.GetRespPoints(enemyTeamId)[0].position - mapInfo.Center;
								ambushSearchPosition = FindRandomPositionAround(mapInfo.Center + centerToEnemy * 0.5f, 0, centerToEnemy.magnitude * 0.4f);
								ambushSearchPositionTimer = Time.timeSinceLevelLoad;
							}
							movePosition = ambushSearchPosition;
						}
						else
                        {
							testPosition = bushCollider.transform.position;
							testPosition.y = unit.transform.position.y;
							movePosition = testPosition;
						}
						hasPosition = true;
					}
					break;
				case BehaviourState.Retreat:
					movePosition = mapInfo.GetRespPoints(teamId)[0].position;
					hasPosition = true;
					break;
				case BehaviourState.AggressiveAttack:
					if (aggressiveTarget != null && aggressiveTarget.IsAlive)
					{
						movePosition = aggressiveTarget.Center;
					}
					else
					{
						// When the target is gone, the bot heads to where CheckTarget last saw it.
						movePosition = aggressiveTargetPosition;
					}
					hasPosition = true;
					break;
				case BehaviourState.DefendObjective:
					if (objectiveUnit != null && objectiveUnit.IsActive)
					{
						movePosition = objectiveUnit.Center;
					}
					else
					{
						movePosition = objectivePosition;
					}
					hasPosition = true;
					break;
				case BehaviourState.HealthRun:
					movePosition = healPackPosition;
					hasPosition = true;
					break;
			}
			if (!hasPosition)
			{
				movePosition = unit.UnitController.Center;
			}
			if (!hasPosition || (movePosition - unit.UnitController.Center).sqrMagnitude < 1)
			{
                movePosition = FindWalkPosition();
            }
        }
		private float walkTimer;
		private enum WalkType { Stay, Point, Dance }
		private WalkType walkType;
		private Vector3 walkPosition;

		/// <summary>
		/// A walk choice is kept for 5 to 6 seconds. Stay (50%) keeps the current position, Point
		/// (30%) picks one spot, and Dance (20%) picks a new spot each time the previous one is
		/// reached.
		/// </summary>
		private Vector3 FindWalkPosition()
        {
			if(Time.timeSinceLevelLoad - walkTimer < 5f)
            {
				if(walkType == WalkType.Dance)
                {
					if((walkPosition - unit.UnitController.Center).sqrMagnitude < 1f)
                    {
						walkPosition = FindRandomPositionAround(movePosition, 3, 5);
					}
                }
				return walkPosition;
            }
			float type = UnityEngine.Random.value;
			if(type < 0.5f)
            {
				walkType = WalkType.Stay;
            }
			else if(type < 0.8f)
            {
				walkType = WalkType.Point;
            }
            else
            {
				walkType = WalkType.Dance;
            }
			walkTimer = Time.timeSinceLevelLoad + UnityEngine.Random.Range(0f, 1f);

			if (walkType == WalkType.Stay)
			{
				return movePosition;
            }
			MapInfoPoint point = mapInfo as MapInfoPoint;
			// When defending a hold point while standing on it, up to three random spots 3 to 5
			// units away are tried so the bot keeps moving without leaving the point. If the
			// retries run out, it stays put.
			if (currentBehaviour == BehaviourState.DefendObjective && objectiveUnit == null && point != null)
			{
				if ((point.HoldPoint.ClosestPoint(movePosition) - movePosition).sqrMagnitude < 0.5f)
				{
					int retryCount = 3;
					do
					{
						walkPosition = FindRandomPositionAround(movePosition, 3, 5);
						retryCount--;
						if(retryCount == 0)
                        {
							break;
                        }
					}
					while ((point.HoldPoint.ClosestPoint(walkPosition) - walkPosition).sqrMagnitude > 0.5f);
					if (retryCount == 0)
					{
						walkPosition = movePosition;
					}
					return walkPosition;
				}
			}
			// While waiting in a bush, random spots scaled by the bush's width are tried the same
			// way so the bot stays inside the bush.
			if (currentBehaviour == BehaviourState.Ambush && !ambushSearch && bushCollider != null)
			{
				if ((bushCollider.ClosestPoint(movePosition) - movePosition).sqrMagnitude < 0.5f)
				{
					int retryCount = 3;
					do
					{
						walkPosition = FindRandomPositionAround(movePosition, bushCollider.bounds.size.x * 0.3f, bushCollider.bounds.size.x);
						if (--retryCount == 0)
						{
							break;
						}
					}
					while ((bushCollider.ClosestPoint(walkPosition) - walkPosition).sqrMagnitude > 0.5f);
					if (retryCount == 0)
					{
						walkPosition = movePosition;
					}
					return walkPosition;
				}
			}

			// Dance, Ambush and DefendObjective keep wandering to 3 to 5 units; Point alone ranges
			// out to 10.
			if (walkType == WalkType.Dance || currentBehaviour == BehaviourState.Ambush || currentBehaviour == BehaviourState.DefendObjective)
            {
				walkPosition = FindRandomPositionAround(movePosition, 3, 5);
			}
            else
            {
				walkPosition = FindRandomPositionAround(movePosition, 3, 10);
			}
			return walkPosition;
		}

		/// <summary>
		/// Counts only complete paths; a partial path to the spot returns false.
		/// </summary>
		private bool CheckPosition(Vector3 from, Vector3 to)
        {
			NavMeshPath navMeshPath = new NavMeshPath();
			if (NavMesh.CalculatePath(from, to, NavMesh.AllAreas, navMeshPath) && navMeshPath.status == NavMeshPathStatus.PathComplete)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Makes up to three tries at a random yaw and a length between the two distances. It
		/// returns the origin itself when no try has a complete NavMesh path.
		/// </summary>
		private Vector3 FindRandomPositionAround(Vector3 from, float minDistance, float maxDistance)
		{
			Vector3 offset;
			int attemps = 3;
			do
			{
				float distance = UnityEngine.Random.Range(0.0f, maxDistance);
				offset = Vector3.forward * UnityEngine.Random.Range(minDistance, maxDistance) * (UnityEngine.Random.value > 0.5f ? 1 : -1);
				offset = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * offset;
			}
			while (!CheckPosition(from, from + offset) && --attemps > 0);
			if (attemps == 0) return from;
			return from + offset;
		}

        /// <summary>
        /// Runs the action at once and then after each delay, until the coroutine is stopped or the
        /// object is disabled. The single WaitForSeconds instance is reused on every pass.
        /// </summary>
        private IEnumerator LoopWithDelay(Action action, float delay)
		{
			WaitForSeconds delayInstruction = new WaitForSeconds(delay);
			for (; ; )
			{
				action();
				yield return delayInstruction;
			}
		}
    }
}
