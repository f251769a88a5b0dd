#pragma warning disable 1591

namespace MelriVo.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7f070006
			public const int abc_ab_share_pack_mtrl_alpha = 2131165190;
			
			// aapt resource value: 0x7f070007
			public const int abc_action_bar_item_background_material = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int abc_btn_borderless_material = 2131165192;
			
			// aapt resource value: 0x7f070009
			public const int abc_btn_check_material = 2131165193;
			
			// aapt resource value: 0x7f07000a
			public const int abc_btn_check_material_anim = 2131165194;
			
			// aapt resource value: 0x7f07000b
			public const int abc_btn_check_to_on_mtrl_000 = 2131165195;
			
			// aapt resource value: 0x7f07000c
			public const int abc_btn_check_to_on_mtrl_015 = 2131165196;
			
			// aapt resource value: 0x7f07000d
			public const int abc_btn_colored_material = 2131165197;
			
			// aapt resource value: 0x7f07000e
			public const int abc_btn_default_mtrl_shape = 2131165198;
			
			// aapt resource value: 0x7f07000f
			public const int abc_btn_radio_material = 2131165199;
			
			// aapt resource value: 0x7f070010
			public const int abc_btn_radio_material_anim = 2131165200;
			
			// aapt resource value: 0x7f070011
			public const int abc_btn_radio_to_on_mtrl_000 = 2131165201;
			
			// aapt resource value: 0x7f070012
			public const int abc_btn_radio_to_on_mtrl_015 = 2131165202;
			
			// aapt resource value: 0x7f070013
			public const int abc_btn_switch_to_on_mtrl_00001 = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int abc_btn_switch_to_on_mtrl_00012 = 2131165204;
			
			// aapt resource value: 0x7f070015
			public const int abc_cab_background_internal_bg = 2131165205;
			
			// aapt resource value: 0x7f070016
			public const int abc_cab_background_top_material = 2131165206;
			
			// aapt resource value: 0x7f070017
			public const int abc_cab_background_top_mtrl_alpha = 2131165207;
			
			// aapt resource value: 0x7f070018
			public const int abc_control_background_material = 2131165208;
			
			// aapt resource value: 0x7f070019
			public const int abc_dialog_material_background = 2131165209;
			
			// aapt resource value: 0x7f07001a
			public const int abc_edit_text_material = 2131165210;
			
			// aapt resource value: 0x7f07001b
			public const int abc_ic_ab_back_material = 2131165211;
			
			// aapt resource value: 0x7f07001c
			public const int abc_ic_arrow_drop_right_black_24dp = 2131165212;
			
			// aapt resource value: 0x7f07001d
			public const int abc_ic_clear_material = 2131165213;
			
			// aapt resource value: 0x7f07001e
			public const int abc_ic_commit_search_api_mtrl_alpha = 2131165214;
			
			// aapt resource value: 0x7f07001f
			public const int abc_ic_go_search_api_material = 2131165215;
			
			// aapt resource value: 0x7f070020
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165216;
			
			// aapt resource value: 0x7f070021
			public const int abc_ic_menu_cut_mtrl_alpha = 2131165217;
			
			// aapt resource value: 0x7f070022
			public const int abc_ic_menu_overflow_material = 2131165218;
			
			// aapt resource value: 0x7f070023
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165219;
			
			// aapt resource value: 0x7f070024
			public const int abc_ic_menu_selectall_mtrl_alpha = 2131165220;
			
			// aapt resource value: 0x7f070025
			public const int abc_ic_menu_share_mtrl_alpha = 2131165221;
			
			// aapt resource value: 0x7f070026
			public const int abc_ic_search_api_material = 2131165222;
			
			// aapt resource value: 0x7f070027
			public const int abc_ic_voice_search_api_material = 2131165223;
			
			// aapt resource value: 0x7f070028
			public const int abc_item_background_holo_dark = 2131165224;
			
			// aapt resource value: 0x7f070029
			public const int abc_item_background_holo_light = 2131165225;
			
			// aapt resource value: 0x7f07002a
			public const int abc_list_divider_material = 2131165226;
			
			// aapt resource value: 0x7f07002b
			public const int abc_list_divider_mtrl_alpha = 2131165227;
			
			// aapt resource value: 0x7f07002c
			public const int abc_list_focused_holo = 2131165228;
			
			// aapt resource value: 0x7f07002d
			public const int abc_list_longpressed_holo = 2131165229;
			
			// aapt resource value: 0x7f07002e
			public const int abc_list_pressed_holo_dark = 2131165230;
			
			// aapt resource value: 0x7f07002f
			public const int abc_list_pressed_holo_light = 2131165231;
			
			// aapt resource value: 0x7f070030
			public const int abc_list_selector_background_transition_holo_dark = 2131165232;
			
			// aapt resource value: 0x7f070031
			public const int abc_list_selector_background_transition_holo_light = 2131165233;
			
			// aapt resource value: 0x7f070032
			public const int abc_list_selector_disabled_holo_dark = 2131165234;
			
			// aapt resource value: 0x7f070033
			public const int abc_list_selector_disabled_holo_light = 2131165235;
			
			// aapt resource value: 0x7f070034
			public const int abc_list_selector_holo_dark = 2131165236;
			
			// aapt resource value: 0x7f070035
			public const int abc_list_selector_holo_light = 2131165237;
			
			// aapt resource value: 0x7f070036
			public const int abc_menu_hardkey_panel_mtrl_mult = 2131165238;
			
			// aapt resource value: 0x7f070037
			public const int abc_popup_background_mtrl_mult = 2131165239;
			
			// aapt resource value: 0x7f070038
			public const int abc_ratingbar_indicator_material = 2131165240;
			
			// aapt resource value: 0x7f070039
			public const int abc_ratingbar_material = 2131165241;
			
			// aapt resource value: 0x7f07003a
			public const int abc_ratingbar_small_material = 2131165242;
			
			// aapt resource value: 0x7f07003b
			public const int abc_scrubber_control_off_mtrl_alpha = 2131165243;
			
			// aapt resource value: 0x7f07003c
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165244;
			
			// aapt resource value: 0x7f07003d
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165245;
			
			// aapt resource value: 0x7f07003e
			public const int abc_scrubber_primary_mtrl_alpha = 2131165246;
			
			// aapt resource value: 0x7f07003f
			public const int abc_scrubber_track_mtrl_alpha = 2131165247;
			
			// aapt resource value: 0x7f070040
			public const int abc_seekbar_thumb_material = 2131165248;
			
			// aapt resource value: 0x7f070041
			public const int abc_seekbar_tick_mark_material = 2131165249;
			
			// aapt resource value: 0x7f070042
			public const int abc_seekbar_track_material = 2131165250;
			
			// aapt resource value: 0x7f070043
			public const int abc_spinner_mtrl_am_alpha = 2131165251;
			
			// aapt resource value: 0x7f070044
			public const int abc_spinner_textfield_background_material = 2131165252;
			
			// aapt resource value: 0x7f070045
			public const int abc_star_black_48dp = 2131165253;
			
			// aapt resource value: 0x7f070046
			public const int abc_star_half_black_48dp = 2131165254;
			
			// aapt resource value: 0x7f070047
			public const int abc_switch_thumb_material = 2131165255;
			
			// aapt resource value: 0x7f070048
			public const int abc_switch_track_mtrl_alpha = 2131165256;
			
			// aapt resource value: 0x7f070049
			public const int abc_tab_indicator_material = 2131165257;
			
			// aapt resource value: 0x7f07004a
			public const int abc_tab_indicator_mtrl_alpha = 2131165258;
			
			// aapt resource value: 0x7f07004f
			public const int abc_textfield_activated_mtrl_alpha = 2131165263;
			
			// aapt resource value: 0x7f070050
			public const int abc_textfield_default_mtrl_alpha = 2131165264;
			
			// aapt resource value: 0x7f070051
			public const int abc_textfield_search_activated_mtrl_alpha = 2131165265;
			
			// aapt resource value: 0x7f070052
			public const int abc_textfield_search_default_mtrl_alpha = 2131165266;
			
			// aapt resource value: 0x7f070053
			public const int abc_textfield_search_material = 2131165267;
			
			// aapt resource value: 0x7f07004b
			public const int abc_text_cursor_material = 2131165259;
			
			// aapt resource value: 0x7f07004c
			public const int abc_text_select_handle_left_mtrl = 2131165260;
			
			// aapt resource value: 0x7f07004d
			public const int abc_text_select_handle_middle_mtrl = 2131165261;
			
			// aapt resource value: 0x7f07004e
			public const int abc_text_select_handle_right_mtrl = 2131165262;
			
			// aapt resource value: 0x7f070054
			public const int abc_vector_test = 2131165268;
			
			// aapt resource value: 0x7f070055
			public const int attach = 2131165269;
			
			// aapt resource value: 0x7f070056
			public const int avd_hide_password = 2131165270;
			
			// aapt resource value: 0x7f070057
			public const int avd_show_password = 2131165271;
			
			// aapt resource value: 0x7f070058
			public const int back = 2131165272;
			
			// aapt resource value: 0x7f070059
			public const int btn_checkbox_checked_mtrl = 2131165273;
			
			// aapt resource value: 0x7f07005a
			public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165274;
			
			// aapt resource value: 0x7f07005b
			public const int btn_checkbox_unchecked_mtrl = 2131165275;
			
			// aapt resource value: 0x7f07005c
			public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165276;
			
			// aapt resource value: 0x7f07005d
			public const int btn_radio_off_mtrl = 2131165277;
			
			// aapt resource value: 0x7f07005e
			public const int btn_radio_off_to_on_mtrl_animation = 2131165278;
			
			// aapt resource value: 0x7f07005f
			public const int btn_radio_on_mtrl = 2131165279;
			
			// aapt resource value: 0x7f070060
			public const int btn_radio_on_to_off_mtrl_animation = 2131165280;
			
			// aapt resource value: 0x7f070061
			public const int common_full_open_on_phone = 2131165281;
			
			// aapt resource value: 0x7f070062
			public const int common_google_signin_btn_icon_dark = 2131165282;
			
			// aapt resource value: 0x7f070063
			public const int common_google_signin_btn_icon_dark_focused = 2131165283;
			
			// aapt resource value: 0x7f070064
			public const int common_google_signin_btn_icon_dark_normal = 2131165284;
			
			// aapt resource value: 0x7f070065
			public const int common_google_signin_btn_icon_dark_normal_background = 2131165285;
			
			// aapt resource value: 0x7f070066
			public const int common_google_signin_btn_icon_disabled = 2131165286;
			
			// aapt resource value: 0x7f070067
			public const int common_google_signin_btn_icon_light = 2131165287;
			
			// aapt resource value: 0x7f070068
			public const int common_google_signin_btn_icon_light_focused = 2131165288;
			
			// aapt resource value: 0x7f070069
			public const int common_google_signin_btn_icon_light_normal = 2131165289;
			
			// aapt resource value: 0x7f07006a
			public const int common_google_signin_btn_icon_light_normal_background = 2131165290;
			
			// aapt resource value: 0x7f07006b
			public const int common_google_signin_btn_text_dark = 2131165291;
			
			// aapt resource value: 0x7f07006c
			public const int common_google_signin_btn_text_dark_focused = 2131165292;
			
			// aapt resource value: 0x7f07006d
			public const int common_google_signin_btn_text_dark_normal = 2131165293;
			
			// aapt resource value: 0x7f07006e
			public const int common_google_signin_btn_text_dark_normal_background = 2131165294;
			
			// aapt resource value: 0x7f07006f
			public const int common_google_signin_btn_text_disabled = 2131165295;
			
			// aapt resource value: 0x7f070070
			public const int common_google_signin_btn_text_light = 2131165296;
			
			// aapt resource value: 0x7f070071
			public const int common_google_signin_btn_text_light_focused = 2131165297;
			
			// aapt resource value: 0x7f070072
			public const int common_google_signin_btn_text_light_normal = 2131165298;
			
			// aapt resource value: 0x7f070073
			public const int common_google_signin_btn_text_light_normal_background = 2131165299;
			
			// aapt resource value: 0x7f070074
			public const int design_fab_background = 2131165300;
			
			// aapt resource value: 0x7f070075
			public const int design_ic_visibility = 2131165301;
			
			// aapt resource value: 0x7f070076
			public const int design_ic_visibility_off = 2131165302;
			
			// aapt resource value: 0x7f070077
			public const int design_password_eye = 2131165303;
			
			// aapt resource value: 0x7f070078
			public const int design_snackbar_background = 2131165304;
			
			// aapt resource value: 0x7f070079
			public const int googleg_disabled_color_18 = 2131165305;
			
			// aapt resource value: 0x7f07007a
			public const int googleg_standard_color_18 = 2131165306;
			
			// aapt resource value: 0x7f070138
			public const int icon = 2131165496;
			
			// aapt resource value: 0x7f070139
			public const int icon_transparent = 2131165497;
			
			// aapt resource value: 0x7f07007b
			public const int ic_arrow_down_24dp = 2131165307;
			
			// aapt resource value: 0x7f07007c
			public const int ic_audiotrack_dark = 2131165308;
			
			// aapt resource value: 0x7f07007d
			public const int ic_audiotrack_light = 2131165309;
			
			// aapt resource value: 0x7f07007e
			public const int ic_checked_checkbox = 2131165310;
			
			// aapt resource value: 0x7f07007f
			public const int ic_clock_black_24dp = 2131165311;
			
			// aapt resource value: 0x7f070080
			public const int ic_dialog_close_dark = 2131165312;
			
			// aapt resource value: 0x7f070081
			public const int ic_dialog_close_light = 2131165313;
			
			// aapt resource value: 0x7f070082
			public const int ic_group_collapse_00 = 2131165314;
			
			// aapt resource value: 0x7f070083
			public const int ic_group_collapse_01 = 2131165315;
			
			// aapt resource value: 0x7f070084
			public const int ic_group_collapse_02 = 2131165316;
			
			// aapt resource value: 0x7f070085
			public const int ic_group_collapse_03 = 2131165317;
			
			// aapt resource value: 0x7f070086
			public const int ic_group_collapse_04 = 2131165318;
			
			// aapt resource value: 0x7f070087
			public const int ic_group_collapse_05 = 2131165319;
			
			// aapt resource value: 0x7f070088
			public const int ic_group_collapse_06 = 2131165320;
			
			// aapt resource value: 0x7f070089
			public const int ic_group_collapse_07 = 2131165321;
			
			// aapt resource value: 0x7f07008a
			public const int ic_group_collapse_08 = 2131165322;
			
			// aapt resource value: 0x7f07008b
			public const int ic_group_collapse_09 = 2131165323;
			
			// aapt resource value: 0x7f07008c
			public const int ic_group_collapse_10 = 2131165324;
			
			// aapt resource value: 0x7f07008d
			public const int ic_group_collapse_11 = 2131165325;
			
			// aapt resource value: 0x7f07008e
			public const int ic_group_collapse_12 = 2131165326;
			
			// aapt resource value: 0x7f07008f
			public const int ic_group_collapse_13 = 2131165327;
			
			// aapt resource value: 0x7f070090
			public const int ic_group_collapse_14 = 2131165328;
			
			// aapt resource value: 0x7f070091
			public const int ic_group_collapse_15 = 2131165329;
			
			// aapt resource value: 0x7f070092
			public const int ic_group_expand_00 = 2131165330;
			
			// aapt resource value: 0x7f070093
			public const int ic_group_expand_01 = 2131165331;
			
			// aapt resource value: 0x7f070094
			public const int ic_group_expand_02 = 2131165332;
			
			// aapt resource value: 0x7f070095
			public const int ic_group_expand_03 = 2131165333;
			
			// aapt resource value: 0x7f070096
			public const int ic_group_expand_04 = 2131165334;
			
			// aapt resource value: 0x7f070097
			public const int ic_group_expand_05 = 2131165335;
			
			// aapt resource value: 0x7f070098
			public const int ic_group_expand_06 = 2131165336;
			
			// aapt resource value: 0x7f070099
			public const int ic_group_expand_07 = 2131165337;
			
			// aapt resource value: 0x7f07009a
			public const int ic_group_expand_08 = 2131165338;
			
			// aapt resource value: 0x7f07009b
			public const int ic_group_expand_09 = 2131165339;
			
			// aapt resource value: 0x7f07009c
			public const int ic_group_expand_10 = 2131165340;
			
			// aapt resource value: 0x7f07009d
			public const int ic_group_expand_11 = 2131165341;
			
			// aapt resource value: 0x7f07009e
			public const int ic_group_expand_12 = 2131165342;
			
			// aapt resource value: 0x7f07009f
			public const int ic_group_expand_13 = 2131165343;
			
			// aapt resource value: 0x7f0700a0
			public const int ic_group_expand_14 = 2131165344;
			
			// aapt resource value: 0x7f0700a1
			public const int ic_group_expand_15 = 2131165345;
			
			// aapt resource value: 0x7f0700a2
			public const int ic_keyboard_black_24dp = 2131165346;
			
			// aapt resource value: 0x7f0700a3
			public const int ic_launcher = 2131165347;
			
			// aapt resource value: 0x7f0700a4
			public const int ic_media_pause_dark = 2131165348;
			
			// aapt resource value: 0x7f0700a5
			public const int ic_media_pause_light = 2131165349;
			
			// aapt resource value: 0x7f0700a6
			public const int ic_media_play_dark = 2131165350;
			
			// aapt resource value: 0x7f0700a7
			public const int ic_media_play_light = 2131165351;
			
			// aapt resource value: 0x7f0700a8
			public const int ic_media_stop_dark = 2131165352;
			
			// aapt resource value: 0x7f0700a9
			public const int ic_media_stop_light = 2131165353;
			
			// aapt resource value: 0x7f0700aa
			public const int ic_mr_button_connected_00_dark = 2131165354;
			
			// aapt resource value: 0x7f0700ab
			public const int ic_mr_button_connected_00_light = 2131165355;
			
			// aapt resource value: 0x7f0700ac
			public const int ic_mr_button_connected_01_dark = 2131165356;
			
			// aapt resource value: 0x7f0700ad
			public const int ic_mr_button_connected_01_light = 2131165357;
			
			// aapt resource value: 0x7f0700ae
			public const int ic_mr_button_connected_02_dark = 2131165358;
			
			// aapt resource value: 0x7f0700af
			public const int ic_mr_button_connected_02_light = 2131165359;
			
			// aapt resource value: 0x7f0700b0
			public const int ic_mr_button_connected_03_dark = 2131165360;
			
			// aapt resource value: 0x7f0700b1
			public const int ic_mr_button_connected_03_light = 2131165361;
			
			// aapt resource value: 0x7f0700b2
			public const int ic_mr_button_connected_04_dark = 2131165362;
			
			// aapt resource value: 0x7f0700b3
			public const int ic_mr_button_connected_04_light = 2131165363;
			
			// aapt resource value: 0x7f0700b4
			public const int ic_mr_button_connected_05_dark = 2131165364;
			
			// aapt resource value: 0x7f0700b5
			public const int ic_mr_button_connected_05_light = 2131165365;
			
			// aapt resource value: 0x7f0700b6
			public const int ic_mr_button_connected_06_dark = 2131165366;
			
			// aapt resource value: 0x7f0700b7
			public const int ic_mr_button_connected_06_light = 2131165367;
			
			// aapt resource value: 0x7f0700b8
			public const int ic_mr_button_connected_07_dark = 2131165368;
			
			// aapt resource value: 0x7f0700b9
			public const int ic_mr_button_connected_07_light = 2131165369;
			
			// aapt resource value: 0x7f0700ba
			public const int ic_mr_button_connected_08_dark = 2131165370;
			
			// aapt resource value: 0x7f0700bb
			public const int ic_mr_button_connected_08_light = 2131165371;
			
			// aapt resource value: 0x7f0700bc
			public const int ic_mr_button_connected_09_dark = 2131165372;
			
			// aapt resource value: 0x7f0700bd
			public const int ic_mr_button_connected_09_light = 2131165373;
			
			// aapt resource value: 0x7f0700be
			public const int ic_mr_button_connected_10_dark = 2131165374;
			
			// aapt resource value: 0x7f0700bf
			public const int ic_mr_button_connected_10_light = 2131165375;
			
			// aapt resource value: 0x7f0700c0
			public const int ic_mr_button_connected_11_dark = 2131165376;
			
			// aapt resource value: 0x7f0700c1
			public const int ic_mr_button_connected_11_light = 2131165377;
			
			// aapt resource value: 0x7f0700c2
			public const int ic_mr_button_connected_12_dark = 2131165378;
			
			// aapt resource value: 0x7f0700c3
			public const int ic_mr_button_connected_12_light = 2131165379;
			
			// aapt resource value: 0x7f0700c4
			public const int ic_mr_button_connected_13_dark = 2131165380;
			
			// aapt resource value: 0x7f0700c5
			public const int ic_mr_button_connected_13_light = 2131165381;
			
			// aapt resource value: 0x7f0700c6
			public const int ic_mr_button_connected_14_dark = 2131165382;
			
			// aapt resource value: 0x7f0700c7
			public const int ic_mr_button_connected_14_light = 2131165383;
			
			// aapt resource value: 0x7f0700c8
			public const int ic_mr_button_connected_15_dark = 2131165384;
			
			// aapt resource value: 0x7f0700c9
			public const int ic_mr_button_connected_15_light = 2131165385;
			
			// aapt resource value: 0x7f0700ca
			public const int ic_mr_button_connected_16_dark = 2131165386;
			
			// aapt resource value: 0x7f0700cb
			public const int ic_mr_button_connected_16_light = 2131165387;
			
			// aapt resource value: 0x7f0700cc
			public const int ic_mr_button_connected_17_dark = 2131165388;
			
			// aapt resource value: 0x7f0700cd
			public const int ic_mr_button_connected_17_light = 2131165389;
			
			// aapt resource value: 0x7f0700ce
			public const int ic_mr_button_connected_18_dark = 2131165390;
			
			// aapt resource value: 0x7f0700cf
			public const int ic_mr_button_connected_18_light = 2131165391;
			
			// aapt resource value: 0x7f0700d0
			public const int ic_mr_button_connected_19_dark = 2131165392;
			
			// aapt resource value: 0x7f0700d1
			public const int ic_mr_button_connected_19_light = 2131165393;
			
			// aapt resource value: 0x7f0700d2
			public const int ic_mr_button_connected_20_dark = 2131165394;
			
			// aapt resource value: 0x7f0700d3
			public const int ic_mr_button_connected_20_light = 2131165395;
			
			// aapt resource value: 0x7f0700d4
			public const int ic_mr_button_connected_21_dark = 2131165396;
			
			// aapt resource value: 0x7f0700d5
			public const int ic_mr_button_connected_21_light = 2131165397;
			
			// aapt resource value: 0x7f0700d6
			public const int ic_mr_button_connected_22_dark = 2131165398;
			
			// aapt resource value: 0x7f0700d7
			public const int ic_mr_button_connected_22_light = 2131165399;
			
			// aapt resource value: 0x7f0700d8
			public const int ic_mr_button_connected_23_dark = 2131165400;
			
			// aapt resource value: 0x7f0700d9
			public const int ic_mr_button_connected_23_light = 2131165401;
			
			// aapt resource value: 0x7f0700da
			public const int ic_mr_button_connected_24_dark = 2131165402;
			
			// aapt resource value: 0x7f0700db
			public const int ic_mr_button_connected_24_light = 2131165403;
			
			// aapt resource value: 0x7f0700dc
			public const int ic_mr_button_connected_25_dark = 2131165404;
			
			// aapt resource value: 0x7f0700dd
			public const int ic_mr_button_connected_25_light = 2131165405;
			
			// aapt resource value: 0x7f0700de
			public const int ic_mr_button_connected_26_dark = 2131165406;
			
			// aapt resource value: 0x7f0700df
			public const int ic_mr_button_connected_26_light = 2131165407;
			
			// aapt resource value: 0x7f0700e0
			public const int ic_mr_button_connected_27_dark = 2131165408;
			
			// aapt resource value: 0x7f0700e1
			public const int ic_mr_button_connected_27_light = 2131165409;
			
			// aapt resource value: 0x7f0700e2
			public const int ic_mr_button_connected_28_dark = 2131165410;
			
			// aapt resource value: 0x7f0700e3
			public const int ic_mr_button_connected_28_light = 2131165411;
			
			// aapt resource value: 0x7f0700e4
			public const int ic_mr_button_connected_29_dark = 2131165412;
			
			// aapt resource value: 0x7f0700e5
			public const int ic_mr_button_connected_29_light = 2131165413;
			
			// aapt resource value: 0x7f0700e6
			public const int ic_mr_button_connected_30_dark = 2131165414;
			
			// aapt resource value: 0x7f0700e7
			public const int ic_mr_button_connected_30_light = 2131165415;
			
			// aapt resource value: 0x7f0700e8
			public const int ic_mr_button_connecting_00_dark = 2131165416;
			
			// aapt resource value: 0x7f0700e9
			public const int ic_mr_button_connecting_00_light = 2131165417;
			
			// aapt resource value: 0x7f0700ea
			public const int ic_mr_button_connecting_01_dark = 2131165418;
			
			// aapt resource value: 0x7f0700eb
			public const int ic_mr_button_connecting_01_light = 2131165419;
			
			// aapt resource value: 0x7f0700ec
			public const int ic_mr_button_connecting_02_dark = 2131165420;
			
			// aapt resource value: 0x7f0700ed
			public const int ic_mr_button_connecting_02_light = 2131165421;
			
			// aapt resource value: 0x7f0700ee
			public const int ic_mr_button_connecting_03_dark = 2131165422;
			
			// aapt resource value: 0x7f0700ef
			public const int ic_mr_button_connecting_03_light = 2131165423;
			
			// aapt resource value: 0x7f0700f0
			public const int ic_mr_button_connecting_04_dark = 2131165424;
			
			// aapt resource value: 0x7f0700f1
			public const int ic_mr_button_connecting_04_light = 2131165425;
			
			// aapt resource value: 0x7f0700f2
			public const int ic_mr_button_connecting_05_dark = 2131165426;
			
			// aapt resource value: 0x7f0700f3
			public const int ic_mr_button_connecting_05_light = 2131165427;
			
			// aapt resource value: 0x7f0700f4
			public const int ic_mr_button_connecting_06_dark = 2131165428;
			
			// aapt resource value: 0x7f0700f5
			public const int ic_mr_button_connecting_06_light = 2131165429;
			
			// aapt resource value: 0x7f0700f6
			public const int ic_mr_button_connecting_07_dark = 2131165430;
			
			// aapt resource value: 0x7f0700f7
			public const int ic_mr_button_connecting_07_light = 2131165431;
			
			// aapt resource value: 0x7f0700f8
			public const int ic_mr_button_connecting_08_dark = 2131165432;
			
			// aapt resource value: 0x7f0700f9
			public const int ic_mr_button_connecting_08_light = 2131165433;
			
			// aapt resource value: 0x7f0700fa
			public const int ic_mr_button_connecting_09_dark = 2131165434;
			
			// aapt resource value: 0x7f0700fb
			public const int ic_mr_button_connecting_09_light = 2131165435;
			
			// aapt resource value: 0x7f0700fc
			public const int ic_mr_button_connecting_10_dark = 2131165436;
			
			// aapt resource value: 0x7f0700fd
			public const int ic_mr_button_connecting_10_light = 2131165437;
			
			// aapt resource value: 0x7f0700fe
			public const int ic_mr_button_connecting_11_dark = 2131165438;
			
			// aapt resource value: 0x7f0700ff
			public const int ic_mr_button_connecting_11_light = 2131165439;
			
			// aapt resource value: 0x7f070100
			public const int ic_mr_button_connecting_12_dark = 2131165440;
			
			// aapt resource value: 0x7f070101
			public const int ic_mr_button_connecting_12_light = 2131165441;
			
			// aapt resource value: 0x7f070102
			public const int ic_mr_button_connecting_13_dark = 2131165442;
			
			// aapt resource value: 0x7f070103
			public const int ic_mr_button_connecting_13_light = 2131165443;
			
			// aapt resource value: 0x7f070104
			public const int ic_mr_button_connecting_14_dark = 2131165444;
			
			// aapt resource value: 0x7f070105
			public const int ic_mr_button_connecting_14_light = 2131165445;
			
			// aapt resource value: 0x7f070106
			public const int ic_mr_button_connecting_15_dark = 2131165446;
			
			// aapt resource value: 0x7f070107
			public const int ic_mr_button_connecting_15_light = 2131165447;
			
			// aapt resource value: 0x7f070108
			public const int ic_mr_button_connecting_16_dark = 2131165448;
			
			// aapt resource value: 0x7f070109
			public const int ic_mr_button_connecting_16_light = 2131165449;
			
			// aapt resource value: 0x7f07010a
			public const int ic_mr_button_connecting_17_dark = 2131165450;
			
			// aapt resource value: 0x7f07010b
			public const int ic_mr_button_connecting_17_light = 2131165451;
			
			// aapt resource value: 0x7f07010c
			public const int ic_mr_button_connecting_18_dark = 2131165452;
			
			// aapt resource value: 0x7f07010d
			public const int ic_mr_button_connecting_18_light = 2131165453;
			
			// aapt resource value: 0x7f07010e
			public const int ic_mr_button_connecting_19_dark = 2131165454;
			
			// aapt resource value: 0x7f07010f
			public const int ic_mr_button_connecting_19_light = 2131165455;
			
			// aapt resource value: 0x7f070110
			public const int ic_mr_button_connecting_20_dark = 2131165456;
			
			// aapt resource value: 0x7f070111
			public const int ic_mr_button_connecting_20_light = 2131165457;
			
			// aapt resource value: 0x7f070112
			public const int ic_mr_button_connecting_21_dark = 2131165458;
			
			// aapt resource value: 0x7f070113
			public const int ic_mr_button_connecting_21_light = 2131165459;
			
			// aapt resource value: 0x7f070114
			public const int ic_mr_button_connecting_22_dark = 2131165460;
			
			// aapt resource value: 0x7f070115
			public const int ic_mr_button_connecting_22_light = 2131165461;
			
			// aapt resource value: 0x7f070116
			public const int ic_mr_button_connecting_23_dark = 2131165462;
			
			// aapt resource value: 0x7f070117
			public const int ic_mr_button_connecting_23_light = 2131165463;
			
			// aapt resource value: 0x7f070118
			public const int ic_mr_button_connecting_24_dark = 2131165464;
			
			// aapt resource value: 0x7f070119
			public const int ic_mr_button_connecting_24_light = 2131165465;
			
			// aapt resource value: 0x7f07011a
			public const int ic_mr_button_connecting_25_dark = 2131165466;
			
			// aapt resource value: 0x7f07011b
			public const int ic_mr_button_connecting_25_light = 2131165467;
			
			// aapt resource value: 0x7f07011c
			public const int ic_mr_button_connecting_26_dark = 2131165468;
			
			// aapt resource value: 0x7f07011d
			public const int ic_mr_button_connecting_26_light = 2131165469;
			
			// aapt resource value: 0x7f07011e
			public const int ic_mr_button_connecting_27_dark = 2131165470;
			
			// aapt resource value: 0x7f07011f
			public const int ic_mr_button_connecting_27_light = 2131165471;
			
			// aapt resource value: 0x7f070120
			public const int ic_mr_button_connecting_28_dark = 2131165472;
			
			// aapt resource value: 0x7f070121
			public const int ic_mr_button_connecting_28_light = 2131165473;
			
			// aapt resource value: 0x7f070122
			public const int ic_mr_button_connecting_29_dark = 2131165474;
			
			// aapt resource value: 0x7f070123
			public const int ic_mr_button_connecting_29_light = 2131165475;
			
			// aapt resource value: 0x7f070124
			public const int ic_mr_button_connecting_30_dark = 2131165476;
			
			// aapt resource value: 0x7f070125
			public const int ic_mr_button_connecting_30_light = 2131165477;
			
			// aapt resource value: 0x7f070126
			public const int ic_mr_button_disabled_dark = 2131165478;
			
			// aapt resource value: 0x7f070127
			public const int ic_mr_button_disabled_light = 2131165479;
			
			// aapt resource value: 0x7f070128
			public const int ic_mr_button_disconnected_dark = 2131165480;
			
			// aapt resource value: 0x7f070129
			public const int ic_mr_button_disconnected_light = 2131165481;
			
			// aapt resource value: 0x7f07012a
			public const int ic_mr_button_grey = 2131165482;
			
			// aapt resource value: 0x7f07012b
			public const int ic_mtrl_checked_circle = 2131165483;
			
			// aapt resource value: 0x7f07012c
			public const int ic_mtrl_chip_checked_black = 2131165484;
			
			// aapt resource value: 0x7f07012d
			public const int ic_mtrl_chip_checked_circle = 2131165485;
			
			// aapt resource value: 0x7f07012e
			public const int ic_mtrl_chip_close_circle = 2131165486;
			
			// aapt resource value: 0x7f07012f
			public const int ic_unchecked_checkbox = 2131165487;
			
			// aapt resource value: 0x7f070130
			public const int ic_vol_mute = 2131165488;
			
			// aapt resource value: 0x7f070131
			public const int ic_vol_type_speaker_dark = 2131165489;
			
			// aapt resource value: 0x7f070132
			public const int ic_vol_type_speaker_group_dark = 2131165490;
			
			// aapt resource value: 0x7f070133
			public const int ic_vol_type_speaker_group_light = 2131165491;
			
			// aapt resource value: 0x7f070134
			public const int ic_vol_type_speaker_light = 2131165492;
			
			// aapt resource value: 0x7f070135
			public const int ic_vol_type_tv_dark = 2131165493;
			
			// aapt resource value: 0x7f070136
			public const int ic_vol_type_tv_light = 2131165494;
			
			// aapt resource value: 0x7f070137
			public const int ic_vol_unmute = 2131165495;
			
			// aapt resource value: 0x7f07013a
			public const int material_cursor_drawable = 2131165498;
			
			// aapt resource value: 0x7f07013b
			public const int material_ic_calendar_black_24dp = 2131165499;
			
			// aapt resource value: 0x7f07013c
			public const int material_ic_clear_black_24dp = 2131165500;
			
			// aapt resource value: 0x7f07013d
			public const int material_ic_edit_black_24dp = 2131165501;
			
			// aapt resource value: 0x7f07013e
			public const int material_ic_keyboard_arrow_left_black_24dp = 2131165502;
			
			// aapt resource value: 0x7f07013f
			public const int material_ic_keyboard_arrow_next_black_24dp = 2131165503;
			
			// aapt resource value: 0x7f070140
			public const int material_ic_keyboard_arrow_previous_black_24dp = 2131165504;
			
			// aapt resource value: 0x7f070141
			public const int material_ic_keyboard_arrow_right_black_24dp = 2131165505;
			
			// aapt resource value: 0x7f070142
			public const int material_ic_menu_arrow_down_black_24dp = 2131165506;
			
			// aapt resource value: 0x7f070143
			public const int material_ic_menu_arrow_up_black_24dp = 2131165507;
			
			// aapt resource value: 0x7f070144
			public const int mr_button_connected_dark = 2131165508;
			
			// aapt resource value: 0x7f070145
			public const int mr_button_connected_light = 2131165509;
			
			// aapt resource value: 0x7f070146
			public const int mr_button_connecting_dark = 2131165510;
			
			// aapt resource value: 0x7f070147
			public const int mr_button_connecting_light = 2131165511;
			
			// aapt resource value: 0x7f070148
			public const int mr_button_dark = 2131165512;
			
			// aapt resource value: 0x7f070149
			public const int mr_button_dark_static = 2131165513;
			
			// aapt resource value: 0x7f07014a
			public const int mr_button_light = 2131165514;
			
			// aapt resource value: 0x7f07014b
			public const int mr_button_light_static = 2131165515;
			
			// aapt resource value: 0x7f07014c
			public const int mr_cast_checkbox = 2131165516;
			
			// aapt resource value: 0x7f07014d
			public const int mr_cast_group_seekbar_track = 2131165517;
			
			// aapt resource value: 0x7f07014e
			public const int mr_cast_mute_button = 2131165518;
			
			// aapt resource value: 0x7f07014f
			public const int mr_cast_route_seekbar_track = 2131165519;
			
			// aapt resource value: 0x7f070150
			public const int mr_cast_stop = 2131165520;
			
			// aapt resource value: 0x7f070151
			public const int mr_cast_thumb = 2131165521;
			
			// aapt resource value: 0x7f070152
			public const int mr_dialog_close_dark = 2131165522;
			
			// aapt resource value: 0x7f070153
			public const int mr_dialog_close_light = 2131165523;
			
			// aapt resource value: 0x7f070154
			public const int mr_dialog_material_background_dark = 2131165524;
			
			// aapt resource value: 0x7f070155
			public const int mr_dialog_material_background_light = 2131165525;
			
			// aapt resource value: 0x7f070156
			public const int mr_group_collapse = 2131165526;
			
			// aapt resource value: 0x7f070157
			public const int mr_group_expand = 2131165527;
			
			// aapt resource value: 0x7f070158
			public const int mr_media_pause_dark = 2131165528;
			
			// aapt resource value: 0x7f070159
			public const int mr_media_pause_light = 2131165529;
			
			// aapt resource value: 0x7f07015a
			public const int mr_media_play_dark = 2131165530;
			
			// aapt resource value: 0x7f07015b
			public const int mr_media_play_light = 2131165531;
			
			// aapt resource value: 0x7f07015c
			public const int mr_media_stop_dark = 2131165532;
			
			// aapt resource value: 0x7f07015d
			public const int mr_media_stop_light = 2131165533;
			
			// aapt resource value: 0x7f07015e
			public const int mr_vol_type_audiotrack_dark = 2131165534;
			
			// aapt resource value: 0x7f07015f
			public const int mr_vol_type_audiotrack_light = 2131165535;
			
			// aapt resource value: 0x7f070160
			public const int mtrl_dialog_background = 2131165536;
			
			// aapt resource value: 0x7f070161
			public const int mtrl_dropdown_arrow = 2131165537;
			
			// aapt resource value: 0x7f070162
			public const int mtrl_ic_arrow_drop_down = 2131165538;
			
			// aapt resource value: 0x7f070163
			public const int mtrl_ic_arrow_drop_up = 2131165539;
			
			// aapt resource value: 0x7f070164
			public const int mtrl_ic_cancel = 2131165540;
			
			// aapt resource value: 0x7f070165
			public const int mtrl_ic_error = 2131165541;
			
			// aapt resource value: 0x7f070166
			public const int mtrl_navigation_bar_item_background = 2131165542;
			
			// aapt resource value: 0x7f070167
			public const int mtrl_popupmenu_background = 2131165543;
			
			// aapt resource value: 0x7f070168
			public const int mtrl_popupmenu_background_dark = 2131165544;
			
			// aapt resource value: 0x7f070169
			public const int mtrl_tabs_default_indicator = 2131165545;
			
			// aapt resource value: 0x7f070171
			public const int navigation_empty_icon = 2131165553;
			
			// aapt resource value: 0x7f07016a
			public const int nav_bookshelf_selected = 2131165546;
			
			// aapt resource value: 0x7f07016b
			public const int nav_courses_selected = 2131165547;
			
			// aapt resource value: 0x7f07016c
			public const int nav_features_selected = 2131165548;
			
			// aapt resource value: 0x7f07016d
			public const int nav_home_selected = 2131165549;
			
			// aapt resource value: 0x7f07016e
			public const int nav_profile_selected = 2131165550;
			
			// aapt resource value: 0x7f07016f
			public const int nav_signin_selected = 2131165551;
			
			// aapt resource value: 0x7f070170
			public const int nav_stats_selected = 2131165552;
			
			// aapt resource value: 0x7f070172
			public const int notification_action_background = 2131165554;
			
			// aapt resource value: 0x7f070173
			public const int notification_bg = 2131165555;
			
			// aapt resource value: 0x7f070174
			public const int notification_bg_low = 2131165556;
			
			// aapt resource value: 0x7f070175
			public const int notification_bg_low_normal = 2131165557;
			
			// aapt resource value: 0x7f070176
			public const int notification_bg_low_pressed = 2131165558;
			
			// aapt resource value: 0x7f070177
			public const int notification_bg_normal = 2131165559;
			
			// aapt resource value: 0x7f070178
			public const int notification_bg_normal_pressed = 2131165560;
			
			// aapt resource value: 0x7f070179
			public const int notification_icon_background = 2131165561;
			
			// aapt resource value: 0x7f07017a
			public const int notification_template_icon_bg = 2131165562;
			
			// aapt resource value: 0x7f07017b
			public const int notification_template_icon_low_bg = 2131165563;
			
			// aapt resource value: 0x7f07017c
			public const int notification_tile_bg = 2131165564;
			
			// aapt resource value: 0x7f07017d
			public const int notify_panel_notification_icon_bg = 2131165565;
			
			// aapt resource value: 0x7f07017e
			public const int preference_list_divider_material = 2131165566;
			
			// aapt resource value: 0x7f07017f
			public const int splash_screen = 2131165567;
			
			// aapt resource value: 0x7f070180
			public const int test_custom_background = 2131165568;
			
			// aapt resource value: 0x7f070181
			public const int test_level_drawable = 2131165569;
			
			// aapt resource value: 0x7f070182
			public const int tooltip_frame_dark = 2131165570;
			
			// aapt resource value: 0x7f070183
			public const int tooltip_frame_light = 2131165571;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
	}
}
#pragma warning restore 1591
