/*
 * Represents one card slot in entity lists. Set binds an entity, updates the card sprite or the
 * empty-slot visuals, and passes the entity's player-data changes on through OnPlayerDataSet so
 * that sibling display components can refresh. OnSet reports each new entity, and Click raises
 * OnUse. Binding another entity or destroying the card detaches it from the previous entity's
 * event. The quick-stats tooltip appears only for owned entities and disables the card's button
 * while it is open.
 */
using System;
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.UI.Tooltip;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public class EntitySelectionEntry : DJBehaviour
	{
		//Set in editor
		[SerializeField] private Image card;
		[SerializeField] private LocalizedTextSetter emptyText;
		[SerializeField] private ContentId emptyLabel;
		[SerializeField] private Sprite emptyBacking;
		[SerializeField] private QuickStatsTooltipTemplate tooltipTemplate;
		[SerializeField] private Transform tooltipPosition;

		public CachedEvent<Entity> OnSet = new CachedEvent<Entity>();
		public CachedEvent<EntityItem> OnPlayerDataSet = new CachedEvent<EntityItem>();

		public event Action OnUse;

		public Entity Data { get; private set; }

		public bool InShop { get; private set; }

		public int Position { get; set; }
		public bool DeckEntry { get; set; }

		public Image Card
		{ get { return this.card; } }

		public void Set(Entity newData)
		{
			Set(newData, false);
		}

		public void Set(Entity newData, bool inShop = false, int quantity = -1)
		{
			// Detaches from the old entity, so its later player-data changes no longer reach this
			// card's listeners.
			if (this.Data != null)
			{
				this.Data.OnPlayerDataSet.Event -= this.OnPlayerDataSet.Fire;
			}
			this.Data = newData;
			this.InShop = inShop;

			if (this.Data == null)
			{
				this.gameObject.name = "NULL";
				this.card.sprite = this.emptyBacking;
				if (this.emptyText != null)
				{
					this.emptyText.gameObject.SetActive(true);
					this.emptyText.ContentId = this.emptyLabel;
				}
				this.OnPlayerDataSet.Fire(null);
			}
			else
			{
				// Fires with the current player data before subscribing, so listeners get a
				// starting value even if the data never changes.
				this.OnPlayerDataSet.Fire(this.Data.PlayerData);
				this.Data.OnPlayerDataSet.Event += this.OnPlayerDataSet.Fire;
				Sprite sprite = this.Data.UnityID.Icon;
				this.card.sprite = sprite;
				if (this.emptyText != null)
				{
					this.emptyText.gameObject.SetActive(false);
				}
			}
			if (inShop)
			{
				// Shop cards need an EntityQuantityDisplay on the same object; the quantity
				// defaults to -1.
				this.GetComponent<EntityQuantityDisplay>().SetQuantity(quantity);
			}
			this.OnSet.Fire(newData);
		}

		public void Click()
		{
			this.OnUse.Fire();
		}

		private void OnDestroy()
		{
			// Skipped during app shutdown; otherwise Set(null) unsubscribes and resets the
			// listeners.
			if (Assets.Scripts.Battles.App.Closing) { return; }

			this.Set(null);
		}

		public void ShowQuickStatsTooltip()
		{
			if (this.Data != null && this.Data.PlayerData != null)
			{
				base.Singletons.Depend<TooltipManager>(manager =>
													{
														QuickStatsTooltipTemplate template = (QuickStatsTooltipTemplate)tooltipTemplate.Clone();
														template.Entity = Data;
														manager.Show(tooltipPosition.position, template, TooltipAlignment.TOP);
														});

				var button = GetComponent<Button>();
				// The button stays non-interactable while the tooltip is shown and is restored at
				// the end of the frame in which the tooltip is hidden.
				button.interactable = false;
			}
		}

		public void HideQuickStatsTooltip()
		{
			if (this.Data != null && this.Data.PlayerData != null)
			{
				base.Singletons.Depend<TooltipManager>(manager =>
													{
														manager.Hide();
														});
				StartCoroutine(EnableButtonAtEndOfFrame());
			}
		}

		private IEnumerator EnableButtonAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			var button = GetComponent<Button>();
			button.interactable = true;
		}
	}
}
