/*
 * World-space icon that follows a dragged attack item and shows whether the current point is a
 * valid spawn spot. GetInstance loads the prefab from Resources and calls Init. Init registers the
 * entity, fills the icon and background sprites and starts a drag effect attached to this entity.
 * Each drag call asks the item whether it can spawn at the pointer and sets State, which repaints
 * only when the state changes. destroy removes that effect along with the entity.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Daldevo.CompactVersion
{
	public class VillageObjectDragIcon : BattleMapGameEntity
	{
		RectTransform buttonsArea;	// Buttons area, used to control the inputs of the player to cancel spawning

		SpriteRenderer IconSprite;
		SpriteRenderer IconBgSprite;
		SpriteRenderer CrossSprite;

		private DragState state;
		private int effectId;
		private Color bgColor;

		public void Init(AttackItem item)
		{
			init(AdminID.getNextValidID());

			EntityManager.Instance.registerEntity(this);

			transform.localScale = new Vector3(1f, 1f, 1f);

			IconSprite = findSprite("IconSprite");
			IconBgSprite = findSprite("IconBgSprite");
			CrossSprite = findSprite("CrossSprite");

			IconSprite.sprite = item.getModel().getUISprite();
			// Kept so ValidPosStatus can restore the original background after InValidPosStatus
			// darkens it.
			bgColor = getColor(item.getModel());
			IconBgSprite.color = bgColor;

			// drag effect
			if (item is UnitItem)
			{
                // Units get a fixed radius of 7 and the reversed flag; spells use their own effect
                // name and radius. The returned id is kept so destroy can remove the effect.
                effectId = Locator.getEffectSys().playEffect("Unit drag", new EffectArgs() {
                    { EffKey.attach_to_parent, getID() },
                    { EffKey.radius, 7f },
                    { EffKey.origin_x, 0f },
                    { EffKey.origin_y, 0f },
                    { EffKey.reversed, 1 },
                    { EffKey.update_pos, 1 },
                });
			}
			else
			{
				SpellModel spellModel = (SpellModel)item.getModel();

				effectId = Locator.getEffectSys().playEffect(spellModel.DragEffect, new EffectArgs() {
					{ EffKey.attach_to_parent, getID() },
					{ EffKey.radius, spellModel.Radius },
					{ EffKey.origin_x, 0f },
					{ EffKey.origin_y, 0f },
					{ EffKey.update_pos, 1 },
				});
			}
		}

		// The prefab's sprite of that name; made when the prefab has none (the blank that stands for a missing prefab).
		private SpriteRenderer findSprite(string name)
		{
			SpriteRenderer sprite = transform.Search<SpriteRenderer>(name);
			if (sprite == null)
			{
				GameObject go = new GameObject(name);
				sprite = go.AddComponent<SpriteRenderer>();
				go.transform.SetParent(transform, false);
			}
			return sprite;
		}

		public DragState State
		{
			set
			{
				// Repainting only on change means repeated drag calls with the same result leave
				// the colours alone.
				if (state != value)
				{
					state = value;
					updateStatus();
				}
			}
			get
			{
				return state;
			}
		}

		private void updateStatus()
		{
			// Any state other than these two leaves the sprites as they are.
			switch (state)
			{
				case DragState.ValidSpawnPos:
					ValidPosStatus();
					break;
				case DragState.InvalidSpawnPos:
					InValidPosStatus();
					break;
			}
		}

		private void ValidPosStatus()
		{
			if (IconSprite == null || IconBgSprite == null)
			{
				return;
			}

			IconBgSprite.color = bgColor;
			IconSprite.color = Color.white;

			CrossSprite.enabled = false;
		}

		private void InValidPosStatus()
		{
			if (IconSprite == null || IconBgSprite == null)
			{
				return;
			}

			// Darkens icon and background to 65% while keeping both opaque, and shows the cross.
			Color bg = bgColor * 0.65f;
			Color iconColor = Color.white * 0.65f;
			bg.a = 1f;
			iconColor.a = 1f;
			IconBgSprite.color = bg;
			IconSprite.color = iconColor;

			CrossSprite.enabled = true;
		}

		public void drag(PointerEventData data, AttackItem atkItem)
		{
            Vector2 mousePos = (Vector2)Camera.main.ScreenToWorldPoint(data.position);

            bool canSpawn = true;
            // canSpawn signals an invalid position by throwing, and its return value is not used;
            // any exception marks the spot invalid and its message is dropped.
            try {
                atkItem.canSpawn(mousePos);
            } catch {
                canSpawn = false;
            }

            if (canSpawn) {
                State = DragState.ValidSpawnPos;
            } else  {
                State = DragState.InvalidSpawnPos;
            }
		}

		public static VillageObjectDragIcon GetInstance(AttackItem attackItem)
        {
            GameObject obj = Resources.Load<GameObject>("gui/Attack/VillageObjectDragIcon");
            VillageObjectDragIcon dragObj = Instantiate(obj).GetComponent<VillageObjectDragIcon>();
            dragObj.Init(attackItem);
            return dragObj;
        }

        public override void destroy()
        {
            base.destroy();

            Locator.getEffectSys().removeEffect(effectId);
        }

        /// <summary>
        /// Spells take the spell colour, beasts and heroes take their own, and any other model
        /// stays white.
        /// </summary>
        private Color getColor(ICommonModel model)
		{
			Color colour = Color.white;

			if (model.getTID().isSpellTid())
			{
				colour = ColorExtensions.SpellBgColor;
			}
			else if (model.getTID().isUnit())
			{
				UnitModel unitModel = (UnitModel)model;
				if (unitModel.UnitType == "Monster")
				{
					colour = ColorExtensions.BeastBgColor;
				}
				else if (unitModel.UnitType == "Hero")
				{
					colour = ColorExtensions.HeroBgColor;
				}
			}
			return colour;
		}
	}
}
