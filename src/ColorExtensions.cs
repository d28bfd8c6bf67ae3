/*
 * The game's named colours and colour helpers (darker, other alpha): backgrounds of the unit/hero/spell kinds in the GUI, bars and texts,
 * battle effect tints, plus colours picked by number (mana-charge phase, debug grid values).
 */
using UnityEngine;

public static class ColorExtensions
{
	// GUI: kinds of attack items
	public static readonly Color BeastBgColor = new Color(0.55f, 0.35f, 0.2f, 1f);
	public static readonly Color HeroBgColor = new Color(0.85f, 0.65f, 0.15f, 1f);
	public static readonly Color SpellBgColor = new Color(0.45f, 0.25f, 0.65f, 1f);

	// GUI: texts and bars
	public static readonly Color green = new Color(0.3f, 0.8f, 0.2f, 1f);
	public static readonly Color lightRed = new Color(1f, 0.4f, 0.4f, 1f);
	public static readonly Color lightGray = new Color(0.75f, 0.75f, 0.75f, 1f);
	public static readonly Color skyBlue = new Color(0.53f, 0.81f, 0.92f, 1f);
	public static readonly Color darkYellow = new Color(0.8f, 0.65f, 0f, 1f);
	public static readonly Color whiteTransparent = new Color(1f, 1f, 1f, 0f);
	public static readonly Color CardBarOrange = new Color(1f, 0.6f, 0.1f, 1f);
	public static readonly Color promotedColor = new Color(0.3f, 0.8f, 0.2f, 0.6f);
	public static readonly Color demotedColor = new Color(0.9f, 0.25f, 0.2f, 0.6f);
	public static readonly Color HPBarGreenColor = new Color(0.35f, 0.85f, 0.15f, 1f);
	public static readonly Color HPBarRedColor = new Color(0.9f, 0.15f, 0.1f, 1f);
	public static readonly Color GainManaBottleTextColor = new Color(0.6f, 0.4f, 1f, 1f);

	// battle tints
	public static readonly Color RageColor = new Color(1f, 0.3f, 0.6f, 1f);
	public static readonly Color SmokeColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static readonly Color SmokeColorSpell = new Color(0.5f, 0.5f, 0.5f, 0.3f);
	public static readonly Color SlowColor = new Color(0.4f, 0.7f, 1f, 1f);
	public static readonly Color PoisonColor = new Color(0.5f, 0.9f, 0.2f, 1f);
	public static readonly Color ReviveColor = new Color(1f, 1f, 0.6f, 1f);
	public static readonly Color GettingPossesedColor = new Color(0.8f, 0.5f, 1f, 1f);
	public static readonly Color PossesedColor = new Color(0.6f, 0.2f, 0.9f, 1f);
	public static readonly Color DieForManaSpell = new Color(0.4f, 0.2f, 0.8f, 0.3f);
	public static readonly Color DefBuildingBoostedColor = new Color(1f, 0.85f, 0.4f, 1f);
	public static readonly Color AntiMagicRangeColor = new Color(0.3f, 0.6f, 1f, 0.3f);

	// hero HP bars, by hero slot
	private static readonly Color[] HERO_HP_BAR_COLORS = {
		new Color(1f, 0.8f, 0.1f, 1f), new Color(0.2f, 0.8f, 1f, 1f), new Color(1f, 0.45f, 0.1f, 1f),
		new Color(0.8f, 0.3f, 1f, 1f), new Color(0.3f, 1f, 0.6f, 1f)
	};

	// mana-charge defences: from empty (phase 0) to fully charged
	private static readonly Color[] MANA_CHARGE_PHASE_COLORS = {
		new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.3f, 0.5f, 1f, 1f), new Color(0.45f, 0.35f, 1f, 1f),
		new Color(0.65f, 0.25f, 1f, 1f), new Color(0.85f, 0.2f, 0.9f, 1f), new Color(1f, 0.2f, 0.6f, 1f)
	};

	// The colour darkened by amount (0..1), its alpha multiplied by alpha.
	public static Color makeColorDarker(this Color c, float amount, float alpha = 1f) {
		float keep = Mathf.Clamp01(1f - amount);
		return new Color(c.r * keep, c.g * keep, c.b * keep, c.a * alpha);
	}

	public static Color changeAlpha(this Color c, float alpha) {
		return new Color(c.r, c.g, c.b, alpha);
	}

	public static Color getHpBarColorOfHero(int index) {
		return HERO_HP_BAR_COLORS[Mathf.Clamp(index, 0, HERO_HP_BAR_COLORS.Length - 1)];
	}

	public static Color getManaChargePhaseColor(int phase) {
		return MANA_CHARGE_PHASE_COLORS[Mathf.Clamp(phase, 0, MANA_CHARGE_PHASE_COLORS.Length - 1)];
	}

	// A colour of its own for each grid value (the same value always gives the same colour).
	public static Color getColorOfTID(int value) {
		uint h = (uint)value * 2654435761u;
		return new Color(((h >> 24) & 0xff) / 255f, ((h >> 16) & 0xff) / 255f, ((h >> 8) & 0xff) / 255f, 1f);
	}

	public static Color getRandomColor() {
		return new Color(Random.value, Random.value, Random.value, 1f);
	}
}
