/*
 * Hands out random bot names from a fixed list with no repeats until Reset. gotten records every
 * name GetName returns, and GetName keeps drawing until it hits a name not in that list. Reset
 * empties the record so names can be given out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.AI
{
    public static class BotNames
    {
        private static readonly List<string> gotten = new List<string>();
        private static readonly string[] names = {
            "MagicYetea2017","AgileRose27","JungleOak1989","AlienOgre59","Гость Юг","OpinionFry82","EmeraldHangman",
            "NightTurtle","AgileRose1937","NightMutant21","肯定男士内裤","PureCake2004","CreepyRose93","NightDeer41",
            "DoubleWillow78","ConiferousTorc","GardenMandarin","BrownMajor9182","OpalDiplodocus","CrazySerpent77",
            "SlowDevil71","AgileValord01","billy bob","LovableValord","BroodingWrestl","антикиллер","JungleTurkiwi1",
            "JungleCaptain","SeaFry04","BloodOak09","InvisibleFire7","Андрей","SlowAngel77","ArdentThunder6",
            "StormCookie10","OpinionOgre08","CreepyPlazy71","EveningTurtle9","DeathAngel1993","CrazyFry2016","AlienOak36",
            "LovableSphinx6","давид","ChocolateToken","BloodDeer2008","RiverFox","LoneValord2006","ддд","ScentedGoliath",
            "StormRose1986","LoneCookie11","LovableOlive19","LovableTurkiwi","SlowNitwitch42","SeaNitwitch52",
            "DefiantRose194","HistorySphinx","Миха","StingrayCookie","CrazySphinx1947","SneakyParakeet","AgileDeer1955",
            "JungleImp93","SeaHedgehog98","TinyDevil93689","AlienValord1969","алекс","OpinionSerpent","LovableWorm79",
            "DiscreteGoliath","ExcitedGolem","ScentedDeer1977","LovableWorm39","PlayerNova0814","Iron Pest","Игрок2020",
            "DeathSparrow94","FlawlessOlive1","BoldHeron4092","KOTOFEIKA","AlienCharles95","WritingKegnome","т 34","М@ксим",
            "StingrayWarhog","FreshOgre82","MagicBeaver98","SeaImp85","blakboy","GreenRover89","MemoryNitwitch",
            "OrdinarySerpen","саня","ScentedWarhog2","AgileOgre2013","CunningBuffalo","JungleOgre1927","partizán",
            "DoubleParagon9","SilverLynx27","OrdinaryOgre19","WritingDessert","HistoryEel70","EveningTurkiwi",
            "StingrayCoffee","Коля","×ШТУРМАН×","лиса1999","QuietFalcon","Atakan","AmberWolf56","kacchan",
            "SlowCharles84","CreepyBeaver83","JungleWarhog","REMM","CrazyOlive"
        };

        public static void Reset() => gotten.Clear();
        
        public static string GetName()
        {
            string name;
            do
            {
                // The int form of Random.Range excludes the upper bound, so the index stays in
                // range. The loop ends only on an unused name, so once every name is taken it
                // cannot exit, and Reset must come first.
                name = names[Random.Range(0, names.Length)];
            } while (gotten.Contains(name));
            
            gotten.Add(name);
            return name;
        }
        

        
    }
}
