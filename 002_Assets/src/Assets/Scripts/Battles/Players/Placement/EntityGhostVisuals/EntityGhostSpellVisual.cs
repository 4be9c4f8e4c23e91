/*
 * Shows an area-of-effect radius circle at the cursor while the selected entity's prefab has
 * `AoeSpellData`. On each ghost selection change it caches that data and sizes and colours the
 * circle from the radius stat. It hides the circle when there is no such data. `Update` then keeps
 * the object on the mouse until the selection changes.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Spells;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals
{
	public partial class EntityGhostSpellVisual : DJBehaviour
	{
		private void OnNewEntity(Entity newEntity)
		{
			// A null or non-spell entity yields null here, which hides the circle and stops
			// `Update`.
			aoe = this.GetAOE(newEntity);
			if (aoe == null)
			{
				aoeRangeVisual.SetActive(false);
			}
			else
			{
				Vector2 mousePosition = PlayerInput.PlayerInput.MousePosition;
				base.transform.position = mousePosition;
				StatValue statValue = ghost.EntityStats.Get(newEntity.ID, aoe.RadiusStat);
				base.Assert(statValue != null, "Radius was null. You probably forgot to add it to the synchronized stats list on the Player's StaticEntityStatLoader.");
				// The radius stat scales x and y equally, so a value of 3 gives a 3×3 circle.
				aoeRangeVisual.transform.localScale = new Vector3(statValue.Value, statValue.Value, 1f);
				aoeRangeVisual.GetComponent<SpriteRenderer>().color = aoe.EntityGhostVisualColor;
				aoeRangeVisual.SetActive(true);
			}
		}

		private AoeSpellData GetAOE(Entity newEntity)
		{
			if (newEntity == null)
			{
				return null;
			}
			return newEntity.Prefab.GetComponent<AoeSpellData>();
		}

		private void Update()
		{
			// The grid check keeps the visual still until the grid dependency has been resolved on
			// the ghost.
			if (aoe == null || ghost.GameGrid == null)
			{
				return;
			}
			Vector2 mousePosition = PlayerInput.PlayerInput.MousePosition;
			base.transform.position = mousePosition;
		}

		private void OnEnable()
		{
			ghost.OnNewEntity += OnNewEntity;
		}

		private void OnDisable()
		{
			ghost.OnNewEntity -= OnNewEntity;
		}

		[ComponentRef]
		private EntityGhost ghost;

		private AoeSpellData aoe;

		[SerializeField]
		private GameObject aoeRangeVisual;
	}
}
