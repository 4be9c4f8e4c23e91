/*
 * Base for player actions. The constructor stores the runtime class name in Type, subclass copy
 * constructors carry TimeStamp over through Setup, and Execute applies the action to a Player.
 */
using System;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public abstract class MetagameAction
    {
        public int TimeStamp;//time the action occurred at
        public string Type;

        public MetagameAction()
        {
            Type = GetType().Name;
        }

        protected void Setup(MetagameAction data)
        {
            TimeStamp = data.TimeStamp;
        }

        public abstract string Execute(Player player);
        public abstract DataCategory[] DataCategories { get; }
    }
}
