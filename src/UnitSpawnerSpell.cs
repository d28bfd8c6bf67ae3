/*
 * A spell that calls units onto the battle map (summon dogs, demon gate): after its start delay
 * it brings waves of its unit model (and of its second model, when it has one) for as long as it
 * is active, TriggerTargetPerSec waves a second, each of MinUnitsPerWave to MaxUnitsPerWave units
 * and no more than MaxUnits in all, around its cell (at random places when SpawnRandOffset is
 * set). The units fight for the caster and leave after UnitDuration seconds. The waves are
 * telegrams to the spell itself, timed on the battle clock, so a replay brings them at the same
 * moments. The spell goes away after its last wave.
 */
using EvtaDor.Messages;
using UnityEngine;

public class UnitSpawnerSpell : Spell
{
	private UnitSpawnerHelper spawner;
	private UnitSpawnerHelper spawner2;
	private int wavesLeft;
	private int unitsLeft;

	public UnitSpawnerSpell() : base()
	{
	}

	public override bool init(BattleMap world, SpellModel spellModel, Player p,
		Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
	{
		base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);

		spawner = new UnitSpawnerHelper(spellModel.Unit, spellModel.UnitLevel, spellModel.UnitDuration, p);
		spawner.AddOffset = true;
		if (!string.IsNullOrEmpty(spellModel.Unit2))
		{
			spawner2 = new UnitSpawnerHelper(spellModel.Unit2, spellModel.UnitLevel2, spellModel.UnitDuration, p);
			spawner2.AddOffset = true;
		}
		if (spellModel.SpawnRandOffset)
		{
			spawner.ApplyRandomStartOrder();
			if (spawner2 != null)
			{
				spawner2.ApplyRandomStartOrder();
			}
		}

		float wavesPerSec = spellModel.TriggerTargetPerSec;
		wavesLeft = Mathf.Max(1, Mathf.RoundToInt(spellModel.DurationActive * wavesPerSec));
		unitsLeft = spellModel.MaxUnits > 0 ? spellModel.MaxUnits : int.MaxValue;
		float waveInterval = wavesPerSec > 0f ? 1f / wavesPerSec : 0f;

		MessageDispatcher dispatcher = SingletonMono<MessageDispatcher>.Instance;
		for (int i = 0; i < wavesLeft; i++)
		{
			dispatcher.DispatchMsg(spellModel.StartDelay + i * waveInterval, id, id, MessageType.Msg_SpawnUnit, i);
		}
		return true;
	}

	public override bool handleMessage(Telegram msg)
	{
		switch (msg.msg)
		{
			case MessageType.Msg_SpawnUnit:
				spawnWave();
				return true;
			case MessageType.Msg_DestroyEntity:
				player.getEntitties().remove(this);
				return true;
		}
		return base.handleMessage(msg);
	}

	private void spawnWave()
	{
		if (isDisabled() || wavesLeft <= 0)
		{
			return;
		}
		wavesLeft--;

		int min = Mathf.Max(1, spellModel.MinUnitsPerWave);
		int max = Mathf.Max(min, spellModel.MaxUnitsPerWave);
		int units = min + Utils.genNextDeterministicRandNum(max - min + 1);
		units = Mathf.Min(units, unitsLeft);
		unitsLeft -= units;

		bringUnits(spawner, units);
		if (spawner2 != null)
		{
			bringUnits(spawner2, units);
		}
		if (units > 0)
		{
			Locator.getEffectSys().playEffect(spellModel.DeployEffect2, new EffectArgs {
				{ EffKey.origin_x, position.x },
				{ EffKey.origin_y, position.y }
			}, false);
		}

		if (wavesLeft == 0 || unitsLeft <= 0)
		{
			wavesLeft = 0;
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, id, id, MessageType.Msg_DestroyEntity, null);
		}
	}

	private void bringUnits(UnitSpawnerHelper helper, int units)
	{
		helper.init(cell, units);
		Unit unit;
		while (helper.spawnUnit(out unit))
		{
		}
	}

	public override void destroy()
	{
		wavesLeft = 0;
		base.destroy();
	}
}
