/*
 * Spell drag icon that shows the spell's drag effect, sized to its radius and attached to the
 * icon, until the icon is destroyed.
 */
using UnityEngine;

namespace Daldevo.CompactVersion
{
public class SpellObjectDragIcon : VillageObjectDragIcon
{
	private int effectId;

	public void Init(SpellItem item)
	{
		base.Init(item);
		SpellModel spellModel = (SpellModel)item.getModel();
		EffectModel model = BaseModel<EffectModel>.FindByName(spellModel.DragEffect);
		// The returned id is kept so destroy can remove this effect.
		effectId = Locator.getEffectSys().playEffect(model.Name, new EffectArgs
			{
				{EffKey.attach_to_parent, getID()},
				{EffKey.radius, spellModel.Radius},
				{EffKey.origin_x, 0f},
				{EffKey.origin_y, 0f}
			});
	}

	public override void destroy()
	{
		base.destroy();
		Locator.getEffectSys().removeEffect(effectId);
	}

	public static SpellObjectDragIcon GetInstance(SpellItem item)
	{
		GameObject original = Resources.Load<GameObject>("gui/Attack/VillageObjectDragIcon");
		GameObject obj = Object.Instantiate(original);
		// Object.Destroy only takes effect at the end of the frame, so both components exist
		// briefly.
		Object.Destroy(obj.GetComponent<VillageObjectDragIcon>());
		SpellObjectDragIcon spellObjectDragIcon = obj.AddComponent<SpellObjectDragIcon>();
		spellObjectDragIcon.Init(item);
		return spellObjectDragIcon;
	}
}
}
