/*
 * Builds dictionaries of request keys that say which player data categories to fetch. A flag
 * category yields a single key set to true. A sub category also stores a string array of sub-keys
 * under a second key, and Add merges another category into it by joining string arrays and
 * overwriting other values. Concrete classes only choose the key names.
 */
using System.Collections.Generic;
using System.Linq;


namespace HeliumMetagame
{
    public abstract class DataCategory
    {
        public abstract Dictionary<string, object> Keys { get; }

        public abstract void Add(DataCategory other);
    }

    public abstract class FlagDataCategory : DataCategory
    {
        protected abstract string Flag { get; }

        public override Dictionary<string, object> Keys
        {
            // Builds a fresh dictionary on every read, so changes made to a returned dictionary
            // are not kept.
            get => new Dictionary<string, object>()
            {
                { Flag, true },
            };
        }

        /// <summary>
        /// Does nothing, since a flag category has no values to merge.
        /// </summary>
        public override void Add(DataCategory other) {}
    }

    public abstract class SubDataCategory : DataCategory
    {
        protected abstract string Flag { get; }
        protected abstract string SubFlag { get; }

        /// <summary>
        /// Created on the first read of Keys and reused afterwards, so writes made through Keys
        /// persist.
        /// </summary>
        Dictionary<string, object> keys;

        public override Dictionary<string, object> Keys
        {
            get => keys ?? (keys = new Dictionary<string, object>()
            {
                { Flag, true },
            });
        }

        public SubDataCategory(params string[] subs)
        {
            // Runs inside the base constructor, so the Flag and SubFlag overrides must not depend
            // on subclass fields; here they return constants. With no arguments the stored sub-key
            // array is empty.
            Keys[SubFlag] = subs;
        }

        /// <summary>
        /// When both sides hold string arrays under the same key, Union keeps the old order first
        /// and drops duplicates, so [a,b] plus [b,c] gives [a,b,c]. Any other value, such as a
        /// flag's true, replaces the existing one.
        /// </summary>
        public override void Add(DataCategory other)
        {
            foreach (var pair in other.Keys)
            {
                if (pair.Value is string[] subs && Keys.TryGetValue(pair.Key, out var old) && old is string[] oldSubs)
                    Keys[pair.Key] = oldSubs.Union(subs).ToArray();
                else
                    Keys[pair.Key] = pair.Value;
            }
        }
    }

    // flags
    public class UserAccountInfo : FlagDataCategory
    {
        protected override string Flag => "GetUserAccountInfo";
    }
    public class UserInventoty : FlagDataCategory
    {
        protected override string Flag => "GetUserInventory";
    }
    public class UserVirtualCurrency : FlagDataCategory
    {
        protected override string Flag => "GetUserVirtualCurrency";
    }
    public class CharacterInventories : FlagDataCategory
    {
        protected override string Flag => "GetCharacterInventories";
    }
    public class CharacterList : FlagDataCategory
    {
        protected override string Flag => "GetCharacterList";
    }
    public class PlayerStatistics : FlagDataCategory
    {
        protected override string Flag => "GetPlayerStatistics";
    }
    public class PlayerProfile : FlagDataCategory
    {
        protected override string Flag => "GetPlayerProfile";
    }
    public class ProfileConstraints : FlagDataCategory
    {
        protected override string Flag => "GetProfileConstraints";
    }

    // Sub flags
    public class TitleDataCategory : SubDataCategory
    {
        public TitleDataCategory(params string[] subs) : base(subs) {}

        protected override string Flag => "GetTitleData";
        protected override string SubFlag => "TitleDataKeys";
    }
    public class GetUserData : SubDataCategory
    {
        public GetUserData(params string[] subs) : base(subs) { }

        protected override string Flag => "GetUserData";
        protected override string SubFlag => "UserDataKeys";
    }
    public class UserReadonlyData : SubDataCategory
    {
        public UserReadonlyData(params string[] subs) : base(subs) { }

        protected override string Flag => "GetUserReadonlyData";
        protected override string SubFlag => "UserReadonlyKeys";
    }
}
