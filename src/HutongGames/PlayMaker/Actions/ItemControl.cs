using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// The battle's items (entered with the match): the before-game items take effect, the item
	/// slots are set up (the shared and PVE items, or the PVP slot items), and a slot item is used through ItemManager,
	/// its quantity saved, with a cooldown shared by the slots.
	/// </summary>
	[ActionCategory("Game Logic - Battle")]
	public class ItemControl : FsmStateAction
	{
		public const float ITEM_COOL_DOWN = 3f;

		private ItemManager itemManager;
		private UserProfile profile;
		private float coolDownTimer;

		public float ItemCoolDown
		{
			get { return ITEM_COOL_DOWN; }
		}

		public override void OnEnter()
		{
			itemManager = GameObject.Find("GameCore").GetComponent<ItemManager>();
			profile = Manager.UserProfileManager.GetSelectedProfile();

			itemManager.ItemEventListener(GameEventType.GameStart, this, new Hashtable());
			profile.SaveUsedItem();

			List<SlotItemButton> slots = new List<SlotItemButton>();
			foreach (Object found in Object.FindObjectsOfType(typeof(SlotItemButton)))
				slots.Add((SlotItemButton)found);
			slots.Sort();
			// PVE offers the shared and the PVE in-game items; PVP the slot items chosen for it.
			List<string> slotKeys = new List<string>();
			if (profile.GameMode == GamePlayMode.PVE)
			{
				foreach (Definition def in Manager.ItemConfig.GetSharedInGameItemList())
					slotKeys.Add(def.Key);
				foreach (Definition def in Manager.ItemConfig.GetPVEInGameItemList())
					slotKeys.Add(def.Key);
			}
			else
			{
				slotKeys.AddRange(profile.SlotItemKey[1]);
			}
			for (int i = 0; i < slots.Count; i++)
			{
				Definition itemDef = i < slotKeys.Count ? Manager.ItemConfig.GetDefinitionByInternalKey(slotKeys[i]) : null;
				if (itemDef == null || !profile.InGameItemQty.ContainsKey(itemDef.Key))
				{
					slots[i].LockButton();
					continue;
				}
				slots[i].ItemControl = this;
				slots[i].SetupButton(itemDef);
				slots[i].FilledButton.AllowPress = false;
			}
		}

		public override void OnUpdate()
		{
			if (coolDownTimer > 0)
				coolDownTimer = Mathf.Max(0f, coolDownTimer - Time.deltaTime);
		}

		/// <summary>
		/// Uses one of the item: refused during the shared cooldown or with none left; when it takes
		/// effect, the quantity left is saved and the cooldown starts.
		/// </summary>
		public bool PressedItemButton(string itemKey)
		{
			if (coolDownTimer > 0)
				return false;
			if (!itemManager.UseSlotItem(itemKey))
				return false;
			profile.SaveInGameQty();
			coolDownTimer = ITEM_COOL_DOWN;
			return true;
		}
	}
}
