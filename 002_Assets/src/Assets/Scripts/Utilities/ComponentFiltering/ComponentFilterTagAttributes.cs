/*
 * Marker attributes with no members; each tag subclass can be placed only on classes, through the
 * usage rule on the abstract base.
 */
using System;

namespace Assets.Scripts.Utilities.ComponentFiltering
{
	[AttributeUsage(AttributeTargets.Class)]
	public abstract class ComponentFilterAttribute : Attribute
	{

	}

	public class DeveloperCheatTag : ComponentFilterAttribute { }

	public class AnalyticsTag : ComponentFilterAttribute { }

	public class DisplayTag : ComponentFilterAttribute { }

	public class InputTag : ComponentFilterAttribute { }

	public class EntityTag : ComponentFilterAttribute { }

	public class EntityDataTag : ComponentFilterAttribute { }

	public class StatLoadingTag : ComponentFilterAttribute { }

	public class PlayerTag : ComponentFilterAttribute { }

	public class UtilityTag : ComponentFilterAttribute { }

	public class AbilityTag : ComponentFilterAttribute { }

	public class MotionTag : ComponentFilterAttribute { }

	public class ObjectBuildingTag : ComponentFilterAttribute { }
}
