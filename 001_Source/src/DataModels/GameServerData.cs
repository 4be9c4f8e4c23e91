/*
 * Defines the per-player saved data tree and the leaf value types it is made of. PlayerData groups
 * UserData wrappers whose contents are rebuilt through Factory with each field's constructor.
 * DInt, DLong, DFloat, DString and DBool each keep a current value and an originalValue captured
 * at Clone. Their Set methods store the new value, then fire events that notify parents. The
 * numeric types also report the difference from the previous value. Roster keeps its own copy of
 * an entity array.
 */
using System.Linq;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class PlayerData : DirtyValue
    {
        public UserDataArray<EntityDeck> Decks;
        public UserData<DInt> SelectedDeck;
        public UserData<DInt> CampaignLevel;
        public UserDataDict<string, DFloat> BattleStats;
        public UserData<DevOptions> DevOptions;

        public UserData<DLong> NextSupplyCrateTimeSeconds;
        public UserData<DInt> PlanetCrateProgress;
        public UserData<PlayerCrateSlots> CrateSlots;
        public UserData<DInt> CrateCycle;
        public UserData<DailyDealAvailability> DailyDealHistory;

        protected override DirtyValue[] Children { get { return new DirtyValue[]
        {
            Decks,
            SelectedDeck,
            CampaignLevel,
            BattleStats,
            NextSupplyCrateTimeSeconds,
            PlanetCrateProgress,
            CrateSlots,
            CrateCycle,
            DailyDealHistory,
        }; } }

        /// <summary>
        /// Each field is rebuilt through Factory with the constructor for its contents. A missing
        /// source field falls back as the UserData rules define, so a missing SelectedDeck becomes
        /// a DInt of 0.
        /// </summary>
        public void Clone(PlayerData data)
        {
            Decks = Factory.UserDataArray(data.Decks, EntityDeck.New);
            SelectedDeck = Factory.UserData(data.SelectedDeck, DInt.New);
            CampaignLevel = Factory.UserData(data.CampaignLevel, DInt.New);
            BattleStats = Factory.UserDataDict(data.BattleStats, DFloat.New);
            DevOptions = Factory.UserData(data.DevOptions, HeliumMetagame.DataModels.DevOptions.New);
            NextSupplyCrateTimeSeconds = Factory.UserData(data.NextSupplyCrateTimeSeconds, DLong.New);
            PlanetCrateProgress = Factory.UserData(data.PlanetCrateProgress, DInt.New);
            CrateSlots = Factory.UserData(data.CrateSlots, PlayerCrateSlots.New);
            CrateCycle = Factory.UserData(data.CrateCycle, DInt.New);
            DailyDealHistory = Factory.UserData(data.DailyDealHistory, DailyDealAvailability.New);
        }
        public static PlayerData New(PlayerData data)
        {
            PlayerData newItem = new PlayerData();
            newItem.Clone(data);
            return newItem;
        }
    }

    public class PlayerLevelDefinition
    {
        public int MinimumXP;

        public PlayerLevelDefinition()
        {
        }

        public void Clone(PlayerLevelDefinition data)
        {
            MinimumXP = data.MinimumXP;
        }

        /// <summary>
        /// Converts the incoming object through Host.Cast before copying MinimumXP.
        /// </summary>
        public static PlayerLevelDefinition New(object data)
        {
            PlayerLevelDefinition newItem = new PlayerLevelDefinition();
            newItem.Clone(Host.Cast<PlayerLevelDefinition>(data));
            return newItem;
        }
    }

    public class PlayerStatistic : DirtyValue1<PlayerStatistic>
    {
        public string StatisticName;
        public DInt Value;
        public int Version;

        protected override DirtyValue[] Children { get { return new DirtyValue[] { Value }; } }

        /// <summary>
        /// Value is rebuilt through DInt.New, so its originalValue is set to the copied value.
        /// </summary>
        public void Clone(PlayerStatistic data)
        {
            StatisticName = data.StatisticName;
            Value = DInt.New(data.Value);
            Version = data.Version;
        }
        public static PlayerStatistic New(PlayerStatistic data)
        {
            PlayerStatistic newItem = new PlayerStatistic();
            newItem.Clone(data);
            return newItem;
        }
    }

    public class DInt : DirtyValue1<int>
    {
        public int value;
        public int originalValue;

        /// <summary>
        /// With a value cloned as 10 and then Add(5), value is 15 and Delta is 5. Clone resets
        /// originalValue, which brings Delta back to 0.
        /// </summary>
        public int Delta { get { return value - originalValue; } }

        public Event2<int, int> OnChangedDelta = new Event2<int, int>(); // args: NewValue, Difference

        public int Value { get { return value; } }

        public int Get()
        {
            return value;
        }

        public void Set(int i)
        {
            SetSelf(i);
        }

        public void Subtract(int i)
        {
            SetSelf(value - i);
        }

        public void Add(int i)
        {
            SetSelf(value + i);
        }

        /// <summary>
        /// Order matters here. The value is stored first, then OnChangedDelta gets the new value
        /// and the difference, and then Change1 notifies parents and OnChangedValue. For example,
        /// from 7, Subtract(2) fires OnChangedDelta(5, -2).
        /// </summary>
        private void SetSelf(int i)
        {
            Validate(i);
            int oldvalue = value;
            value = i;
            OnChangedDelta.Invoke(value, value - oldvalue);
            Change1(i);
        }

        protected override DirtyValue[] Children { get { return null; } }

        /// <summary>
        /// Accepts null (giving 0), a boxed int, another DInt, or a string read by int.Parse. Any
        /// other type throws InvalidCastException at the string cast.
        /// </summary>
        public void Clone(object data)
        {
            if (Host.IsNull(data))
                value = 0;
            else if (data is int)
                value = (int)data;
            else if (data is DInt)
                value = ((DInt)data).value;
            else
                value = int.Parse((string)data);

            Validate(value);
            originalValue = value;
        }

        public static DInt New(object data)
        {
            DInt newItem = new DInt();
            newItem.Clone(data);
            return newItem;
        }

        public override object AsSerializable()
        {
            return value;
        }

        void Validate(int i)
        {
            int r = i % 1;
            if (r != 0)
            {
                throw new System.Exception("Value was not an integer! " + i);
            }
        }

        protected override void ClearUnserializableVariables()
        {
            base.ClearUnserializableVariables();
            Host.DeleteVariable(this, "OnChangedDelta");
        }

        /// <summary>
        /// Also deletes originalValue, so only value remains in the serialized form.
        /// </summary>
        protected override void ClearNoisyVariables()
        {
            base.ClearNoisyVariables();
            Host.DeleteVariable(this, "originalValue");
    }
    }

    /// <summary>
    /// Follows the same pattern as DInt, but with long values.
    /// </summary>
    public class DLong : DirtyValue1<long>
    {
        public long value;
        public long originalValue;

        public long Delta { get { return value - originalValue; } }

        public Event2<long, long> OnChangedDelta = new Event2<long, long>(); // args: NewValue, Difference

        public long Value { get { return value; } }

        public long Get()
        {
            return value;
        }

        public void Set(long i)
        {
            SetSelf(i);
        }

        public void Subtract(long i)
        {
            SetSelf(value - i);
        }

        public void Add(long i)
        {
            SetSelf(value + i);
        }

        private void SetSelf(long i)
        {
            Validate(i);
            long oldvalue = value;
            value = i;
            OnChangedDelta.Invoke(value, value - oldvalue);
            Change1(i);
        }

        protected override DirtyValue[] Children { get { return null; } }

        public void Clone(object data)
        {
            // Accepts only a string. Null throws ArgumentNullException from long.Parse, and any
            // non-string throws InvalidCastException.
            value = long.Parse((string)data);

            Validate(value);
            originalValue = value;
        }

        public static DLong New(object data)
        {
            DLong newItem = new DLong();
            newItem.Clone(data);
            return newItem;
        }

        public override object AsSerializable()
        {
            return value;
        }

        void Validate(long i)
        {
            long r = i % 1;
            if (r != 0)
            {
                throw new System.Exception("Value was not an integer! " + i);
            }
        }

        protected override void ClearUnserializableVariables()
        {
            base.ClearUnserializableVariables();
            Host.DeleteVariable(this, "OnChangedDelta");
        }

        protected override void ClearNoisyVariables()
        {
            base.ClearNoisyVariables();
            Host.DeleteVariable(this, "originalValue");
    }
    }

    /// <summary>
    /// Works like DInt but without Validate, so any float value is accepted.
    /// </summary>
    public class DFloat : DirtyValue1<float>
    {
        public float value;
        public float originalValue;

        public float Delta { get { return value - originalValue; } }

        public Event2<float, float> OnChangedDelta = new Event2<float, float>(); // args: NewValue, Difference

        public float Value { get { return value; } }

        public void Set(float i)
        {
            SetSelf(i);
        }

        public void Subtract(float i)
        {
            SetSelf(value - i);
        }

        public void Add(float i)
        {
            SetSelf(value + i);
        }

        private void SetSelf(float i)
        {
            float oldvalue = value;
            value = i;
            OnChangedDelta.Invoke(value, value - oldvalue);
            Change1(i);
        }

        protected override DirtyValue[] Children { get { return null; } }

        /// <summary>
        /// Null becomes 0 and a boxed float is taken as is. Strings are parsed with the invariant
        /// culture, so "1.5" reads as 1.5 on any machine locale. Any other boxed type, such as a
        /// double, throws InvalidCastException.
        /// </summary>
        public void Clone(object data)
        {
            if (Host.IsNull(data))
                value = 0;
            else if (data is float)
                value = (float)data;
            else
                value = float.Parse((string)data, System.Globalization.CultureInfo.InvariantCulture);

            originalValue = value;
        }

        public static DFloat New(object data)
        {
            DFloat newItem = new DFloat();
            newItem.Clone(data);
            return newItem;
        }

        public override object AsSerializable()
        {
            return value;
        }

        protected override void ClearUnserializableVariables()
        {
            base.ClearUnserializableVariables();
            Host.DeleteVariable(this, "OnChangedDelta");
        }

        protected override void ClearNoisyVariables()
        {
            base.ClearNoisyVariables();
            Host.DeleteVariable(this, "originalValue");
    }
    }

    public class DString : DirtyValue1<string>
    {
        public string value;
        public string originalValue;

        public string Value { get { return value; } }

        public string Get()
        {
            return value;
        }

        /// <summary>
        /// Fires no delta event and leaves originalValue untouched.
        /// </summary>
        public void Set(string i)
        {
            value = i;
            Change1(i);
        }

        protected override DirtyValue[] Children { get { return null; } }

        /// <summary>
        /// Non-string input throws InvalidCastException; null is stored as null.
        /// </summary>
        public void Clone(object data)
        {
            value = (string)data;
            originalValue = value;
        }

        public static DString New(object data)
        {
            DString newItem = new DString();
            newItem.Clone(data);
            return newItem;
        }

        public override object AsSerializable()
        {
            return value;
        }

        protected override void ClearNoisyVariables()
        {
            base.ClearNoisyVariables();
            Host.DeleteVariable(this, "originalValue");
    }
    }

    public class DBool : DirtyValue1<bool>
    {
        public bool value;

        public bool originalValue;

        public bool Value { get { return value; } }

        public void Set(bool i)
        {
            value = i;
            Change1(i);
        }

        protected override DirtyValue[] Children { get { return null; } }

        /// <summary>
        /// Unboxes data to bool. Null throws NullReferenceException and other types throw
        /// InvalidCastException.
        /// </summary>
        public void Clone(object data)
        {
            value = (bool)data;
            originalValue = value;
        }

        public static DBool New(object data)
        {
            DBool newItem = new DBool();
            newItem.Clone(data);
            return newItem;
        }

        public override object AsSerializable()
        {
            return value;
        }

        protected override void ClearNoisyVariables()
        {
            base.ClearNoisyVariables();
            Host.DeleteVariable(this, "originalValue");
    }
    }
    /// <summary>
    /// Both constructors copy element by element into a new array, so a Roster never shares its
    /// array with its source. A null source throws NullReferenceException.
    /// </summary>
    public class Roster
    {
        public string[] Entities;

        public Roster(string[] entities)
        {
            Entities = new string[entities.Length];
            for (int i = 0; i < Entities.Length; i++)
                Entities[i] = entities[i];
        }

        public Roster(Roster roster)
        {
            Entities = new string[roster.Entities.Length];
            for (int i = 0; i < Entities.Length; i++)
                Entities[i] = roster.Entities[i];
        }
    }
}
