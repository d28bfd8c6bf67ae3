/*
 * Keys of the effect arguments (EffectArgs) that effects read: where to play, who owns or is
 * targeted, how long, colour and the end behaviour.
 */
public enum EffKey
{
	none,
	POS_X,
	POS_Y,
	origin_x,
	origin_y,
	dest_x,
	dest_y,
	radius,
	owner_id,
	target_id,
	duration,
	buff_duration,
	delay,
	fade_out,
	blink,
	phase,
	tag,
	color_id,
	color_r,
	color_g,
	color_b,
	color_a,
	scale_x,
	mana,
	attach_to_parent,
	destroy_on_finish,
	update_pos,
	reversed
}
