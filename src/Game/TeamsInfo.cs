/*
 * Holds the two teams of three fighters for a match and fills them with the player and bots. Teams
 * builds the lineup on first read, or again whenever the list does not hold exactly two teams.
 * GenerateTeams puts the player in a random one of six slots. Every other slot gets a random unit,
 * a name from BotNames, and a level near the player's selected unit level, shifted by
 * Bot.Difficulty. GenerateTeamsTutorial builds a fixed one-against-three lineup.
 */
using System;
using System.Collections.Generic;
using Game.AI;
using Data;
using UnityEngine;

namespace Game
{
    public static class TeamsInfo
    {
        public class Teammate
        {
            public readonly UnitsInfo.Unit UnitInfo;
            public readonly int Level;
            public readonly string Name;
            public readonly bool IsLocal;

            public Teammate(UnitsInfo.Unit unit, int level, string name, bool isLocal = false)
            {
                UnitInfo = unit;
                Level = level;
                Name = name;
                IsLocal = isLocal;
            }
        }

        public const int TeamVolume = 3;
        public const int TeamsCount = 2;

        /// <summary>
        /// The outer index is the team id, and each inner list is in slot order.
        /// </summary>
        static readonly List<List<Teammate>> teams = new List<List<Teammate>>();
        public static List<List<Teammate>> Teams
        {
            get
            {
                if (teams.Count != TeamsCount)
                    GenerateTeams();
                return teams;
            }
        }

        /// <summary>
        /// Leaves exactly two empty teams and resets BotNames, so both generators start from a
        /// clean lineup.
        /// </summary>
        public static void Reset()
        {
            teams.Clear();
            teams.Add(new List<Teammate>());
            teams.Add(new List<Teammate>());
            BotNames.Reset();
        }

        public static void GenerateTeams()
        {
            Reset();
            // A slot from 0 to 5 for the player: slots 0-2 fall in team 0 and 3-5 in team 1, so
            // playerTeam is the player's team index.
            int selfId = UnityEngine.Random.Range(0, TeamVolume * TeamsCount);
            int playerTeam = selfId / TeamVolume;
            float diff = Bot.Difficulty;
            List<UnitsInfo.Unit> bannedUnits = new List<UnitsInfo.Unit>();
            // unitId counts slots across both teams, from 0 to 5, and is compared with selfId.
            int unitId = 0;
            for (int teamId = 0; teamId < TeamsCount; teamId++)
            {
                bannedUnits.Clear();
                bool isPlayerTeam = teamId == playerTeam;
                for (int location = 0; location < TeamVolume; location++)
                {
                    // Difficulty lowers allies and raises enemies. With diff 0, allies draw from
                    // -1 to 2 and enemies from -2 to 1; with diff 1, allies draw from -2 to 1 and
                    // enemies from -1 to 2. Each draw is rounded to a whole step.
                    int levelAdd = isPlayerTeam ? Mathf.RoundToInt(UnityEngine.Random.Range(-1f - diff, 2f - diff)) : Mathf.RoundToInt(UnityEngine.Random.Range(-2f + diff, 1f + diff));
                    // The level never goes below 1; for example, selected level 2 with levelAdd -2
                    // gives 1. The player's own slot ignores this value and keeps the selected
                    // level.
                    int level = Mathf.Max(1, PlayerInfo.Units.SelectedUnit.Level + levelAdd);
                    if (unitId == selfId)
                    {
                        // Banning the player's unit makes a later neighbouring bot on the player's
                        // team pick a different unit.
                        bannedUnits.Add(PlayerInfo.Units.SelectedUnit.Info);
                        teams[teamId].Add(new Teammate(PlayerInfo.Units.SelectedUnit.Info, PlayerInfo.Units.SelectedUnit.Level, PlayerInfo.PlayerStatistics.Name, true));
                    }
                    else
                    {
                        // On the player's team, the slots right next to the player's slot draw
                        // from units not yet used in this team.
                        bool isSimilar = isPlayerTeam ? Mathf.Abs(selfId - unitId) == 1 : location > TeamVolume - 1;
                        var newUnit = isSimilar ? UnitsInfo.GetUnitRandom(bannedUnits) : UnitsInfo.GetUnitRandom(null);
                        bannedUnits.Add(newUnit);
                        teams[teamId].Add(new Teammate(newUnit, level, BotNames.GetName()));
                    }
                    unitId++;
                }
            }
        }

        public static void GenerateTeamsTutorial()
        {
            Reset();
            // The player is alone on team 0 with the first unit, against three level-1 bots that
            // all use the last unit in UnitsInfo.Units.
            teams[0].Add(new Teammate(UnitsInfo.Units[0], PlayerInfo.Units.SelectedUnit.Level, PlayerInfo.PlayerStatistics.Name, true));
            for (int i = 0; i < 3; i++)
                teams[1].Add(new Teammate(UnitsInfo.Units[UnitsInfo.Units.Length - 1], 1, BotNames.GetName()));
        }
    }
}
