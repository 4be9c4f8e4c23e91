/*
 * Plain record that holds a command string and an output string.
 */
namespace Assets.Scripts.Utilities
{
	public class ConsoleEntry
	{
		public string Command;
		public string Output;
	}
}
