/*
 * Pairs an integer ID with the array of metagame actions that make up one queue.
 */
namespace HeliumMetagame
{
    public class ActionQueue
    {
        public int ID;

        public Actions.MetagameAction[] Actions;

        public ActionQueue(int id, Actions.MetagameAction[] actions)
        {
            ID = id;
            this.Actions = actions;
        }
    }
}
