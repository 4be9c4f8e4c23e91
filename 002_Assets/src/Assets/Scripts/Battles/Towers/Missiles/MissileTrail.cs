/*
 * Once the bootstrapped visual object exists, spawns the trail prefab under it and recolors the
 * trail's gradient to trailColor, keeping its alpha keys. It then registers the trail under
 * trailId for other dependents.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class MissileTrail : DJBehaviour, IBootstrappable
	{
		[SerializeField] private BootstrapId visualId;
		[SerializeField] private BootstrapId trailId;
		[SerializeField] private Color trailColor;
		[SerializeField] private GameObject trailPrefab;

		public void Bootstrap(Bootstrapper boot)
		{
			boot.Depend(visualId, obj =>
			{
				var trail = Instantiate(trailPrefab, obj.transform, false);
				
				var trailRenderer = trail.GetComponent<TrailRenderer>();
				var trailColors = new GradientColorKey[trailRenderer.colorGradient.colorKeys.Length];
				for (var i = 0; i < trailColors.Length; i++)
				{
					trailColors[i] = trailRenderer.colorGradient.colorKeys[i];
					// Only the color changes; each key keeps its time, so the gradient has the
					// same shape as the prefab's.
					trailColors[i].color = trailColor;
				}
				var newGradient = new Gradient();
				newGradient.SetKeys(trailColors, trailRenderer.colorGradient.alphaKeys);
				trailRenderer.colorGradient = newGradient;
				
				boot.Register(trailId, trail);
			});
		}
	}
}
