/// <summary>
/// Fifty-six sound identifiers with implicit values 0 to 55; the trailing number comments mark
/// every fifth value so a value can be found by counting from the nearest marker, for example
/// game_bomb_ready is 29, one before the //30 marker. Inserting or removing a member anywhere
/// shifts every later value and leaves the marker comments wrong, so new sounds belong at the end.
/// </summary>
public enum SoundType
{
	game_elf_moveup, //0
	game_elf_happy, 
	game_bird_jump,
	game_bird_collect,
	game_garland_ribbons,

	game_garland_bows, //5
	game_garland_bulbs,
	game_garland_bell,
	game_item_candy,
	game_ribbon_destroy, 

	menu_character_respawn, //10
	menu_level_lose, 
	menu_newseason, 
	menu_newseason_clouds, 
	menu_progress,
	
	game_bomb_crossing_explosion, //15
	game_bomb_horizontal_explosion,
	game_bomb_snowflake_ready,
	game_bomb_snowflake_explosion,
	game_booster_pickup,

	game_booster_snowball, //20
	game_booster_lightning,
	game_booster_storm,
	game_box_destroy,
	game_ice_destroy,

	game_item_collect_special, //25
	game_yetti_jump,
	game_yetti_land,
	
	game_prompt,
	game_bomb_ready,

	game_bomb_simple_explosion, //30
	game_bomb_vertical_explosion,
	game_combo_01, 
	game_item_collect,
	game_item_complete,

	game_item_fall, //35
	game_item_move,
	game_item_prompt,
	game_item_select,
	game_voice_background,
	
	menu_button_click, //40
	menu_buy,
	menu_info_in,
	menu_info_out,
	menu_level_star_1_3,

	menu_level_win, //45
	menu_location_select,
	menu_moves_flight_start,
	menu_moves_flight_stop,
	menu_window_in,
	
	menu_window_out, //50
	game_combo_02,
	game_combo_03,
	game_combo_04,
	game_combo_05,

	game_combo_06 //55
	
}
