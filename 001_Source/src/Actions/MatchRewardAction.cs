/*
 * Records a finished match on the player's named statistics and may award a crate. Execute
 * increments Games Played and either Wins or Losses, applies SkillRatingChange, and adds NumStars
 * to PlanetCrateProgress. On a win with a free crate slot, it picks a crate type from the
 * TitleData crate cycle (or OverrideType), narrows the variants to the player's current planet,
 * and fills the slot. Win-streak statistics are then updated. Every statistic is looked up by
 * exact name, so each one touched must already exist in PlayerStatistics.
 */
using System;
using System.Linq;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class MatchRewardAction : MetagameAction
    {
        public int NumStars;
        public bool Won;
        public bool Lost;//if both won/lost false then match was a tie
        public int WinRatingEffect;
        public int LoseRatingEffect;
        public int TieRatingEffect;
        public string OverrideType;
        public string OverrideVariant;
        public bool Unlocked;

        /// <summary>
        /// Execute sets this only when it fills a crate slot on a win; otherwise it keeps its
        /// earlier value, which is null on a fresh instance.
        /// </summary>
        public CrateDefinition CrateRewarded { get; private set; }

        /// <summary>
        /// Won is checked first, so when both flags are set the win effect applies; with Won and
        /// Lost both false, TieRatingEffect applies.
        /// </summary>
        public int SkillRatingChange
        {
            get
            {
                if (Won)
                {
                    return WinRatingEffect;
                }
                else if (Lost)
                {
                    return LoseRatingEffect;
                }
                else
                {
                    return TieRatingEffect;
                }
            }
        }

        public MatchRewardAction()
        {

        }

        /// <summary>
        /// An empty crateType or crateVariant means no override: Execute falls back to the crate
        /// cycle and to a random variant.
        /// </summary>
        public MatchRewardAction(bool won, bool lost, int stars, int timeStamp, int winRatingEffect, int loseRatingEffect, int tieRatingEffect, string crateType = "", string crateVariant = "", bool unlocked = false)
        {
            NumStars = stars;
            Won = won;
            Lost = lost;
            TimeStamp = timeStamp;
            WinRatingEffect = winRatingEffect;
            LoseRatingEffect = loseRatingEffect;
            TieRatingEffect = tieRatingEffect;
            OverrideType = crateType;
            OverrideVariant = crateVariant;
            Unlocked = unlocked;
        }

        /// <summary>
        /// TimeStamp comes across through Setup; CrateRewarded is not copied.
        /// </summary>
        public MatchRewardAction(MatchRewardAction data)
        {
            Setup(data);

            NumStars = data.NumStars;
            Won = data.Won;
            Lost = data.Lost;
            WinRatingEffect = data.WinRatingEffect;
            LoseRatingEffect = data.LoseRatingEffect;
            TieRatingEffect = data.TieRatingEffect;
            OverrideType = data.OverrideType;
            OverrideVariant = data.OverrideVariant;
            Unlocked = data.Unlocked;
        }

        public override string Execute(Player player)
        {
            PlayerData playerData = player.UserReadOnlyData;
            // FirstOrDefault gives null when no statistic has this name, and the next line
            // dereferences the result.
            PlayerStatistic gamePlayed = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Games Played");
            gamePlayed.Value.Add(1);

            if (Won)
            {
                PlayerStatistic wins = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Wins");
                wins.Value.Add(1);
            }
            else if (Lost)
            {
                PlayerStatistic losses = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Losses");
                losses.Value.Add(1);
            }

            var skillRating = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Skill Rating");
            // For example, a rating of 1200 with a change of -30 becomes 1170, and a record high
            // of 1250 stays as it is.
            skillRating.Value.Add(SkillRatingChange);
            // The record high is updated only while the rating is above zero.
            if (skillRating.Value.Value > 0)
            {
                var skillRecordHigh = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Skill Record High");
                if (skillRecordHigh.Value.value < skillRating.Value.value)
                    skillRecordHigh.Value.Set(skillRating.Value.Value);
            }

            // Stars count toward planet crate progress on every result, including losses and ties.
            playerData.PlanetCrateProgress.Value.Add(NumStars);

            if (Won)
            {
                if (playerData.CrateSlots.Value.GetAvailableSlot(player, true) != null)
                {//give the crate
                    // The cycle index is read before CrateCycle is incremented below, so this
                    // crate uses the current position.
                    string crateType = NextCrateType(player);

                    // With a Planet statistic of 2, the tag becomes "Planet:2", and only variants
                    // carrying that tag stay eligible.
                    string planet = "Planet:" + StatGetter.GetValueByName(player.PlayerStatistics, "Planet").Value;
                    CrateDefinition[] matchingCrates = CrateDefinition.GetVariants(player, OverrideType == "" ? crateType : OverrideType)
                                                    .Where(crate => crate.Tags.Contains(planet)).ToArray();
                    // With no override, a variant is drawn from the filtered array through
                    // Host.Random. With an override, the first variant whose Variant matches is
                    // taken, which is null when none does.
                    if (OverrideVariant == "")
                        CrateRewarded = matchingCrates[Host.Random(0, matchingCrates.Length)];
                    else
                        CrateRewarded = matchingCrates.FirstOrDefault(variant => variant.Variant == OverrideVariant);

                    // The cycle position advances only when a crate is actually placed in a slot.
                    player.UserReadOnlyData.CrateCycle.Value.Add(1);
                    PlayerCrateSlot filledSlot = playerData.CrateSlots.Value.FillSlot(player, CrateRewarded);

                    // This overwrites whatever unlock time FillSlot gave the slot with the fixed
                    // value 420.
                    if (Unlocked) filledSlot.UnlockTime.Set(420);
                }

                // Three or more stars counts as a three-star victory.
                if (NumStars >= 3)
                {
                    PlayerStatistic wins3 = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "3 Star Victories");
                    wins3.Value.Add(1);
                }

                // The streak is raised first, then compared against the record, so a new best is
                // stored in the same call.
                PlayerStatistic winStreak = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Win Streak");
                winStreak.Value.Add(1);

                var recordWinStreak = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Record Win Streak");
                if (recordWinStreak.Value.value < winStreak.Value.value)
                    recordWinStreak.Value.Set(winStreak.Value.value);
            }
            else if (Lost)
            {
                // A loss resets the streak to 0; a tie leaves it untouched.
                var winStreak = player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Win Streak");
                winStreak.Value.Set(0);
            }

            return string.Empty;
        }

        public override DataCategory[] DataCategories
        {
            get
            {
                return new DataCategory[]
                {

                };
            }
        }

        /// <summary>
        /// The cycle counter wraps around the configured list. For example, with four entries and a
        /// counter of 9, the index is 9 % 4 = 1.
        /// </summary>
        public static string NextCrateType(Player player)
        {
            DInt crateCycle = player.UserReadOnlyData.CrateCycle.Value;
            return player.TitleData.CrateCycle[crateCycle.value % (player.TitleData.CrateCycle.Length)];
        }
    }
}
