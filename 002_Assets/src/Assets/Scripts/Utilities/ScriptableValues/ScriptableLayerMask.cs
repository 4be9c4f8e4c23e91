/*
 * Asset holding one layer mask, creatable from the Data menu.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.ScriptableValues
{
	[CreateAssetMenu(fileName = "LayerMask", menuName = "Data/LayerMask")]
	public class ScriptableLayerMask : ScriptableValue<LayerMask> {}
}
