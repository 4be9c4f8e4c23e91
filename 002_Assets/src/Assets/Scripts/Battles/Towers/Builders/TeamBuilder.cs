using System.Collections.Generic;

namespace Assets.Scripts.Battles.Towers.Builders
{
    public class TeamBuilder
    {
        /// <summary>
        /// Count of free builders. EntityBuilders lowers it on launch and raises it after the
        /// builder is destroyed.
        /// </summary>
        public int NumBuilders;
        public Queue<BuildCommand> BuildCommands = new Queue<BuildCommand>();

        /// <summary>
        /// create new Team builder data holder
        /// </summary>

        public TeamBuilder(int numBuilders)
        {
            NumBuilders = numBuilders;
        }
    }
}
