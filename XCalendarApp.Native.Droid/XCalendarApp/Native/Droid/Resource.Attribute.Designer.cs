#pragma warning disable 1591

namespace XCalendarApp.Native.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource
	{
		public partial class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}

		public class Boolean
		{
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int mtrl_btn_textappearance_all_caps = 2130968579;
			
			static Boolean()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean()
			{
			}
		}
		
		public class Color
		{
			
			// aapt resource value: 0x7f050000
			public const int abc_background_cache_hint_selector_material_dark = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int abc_background_cache_hint_selector_material_light = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int abc_btn_colored_borderless_text_material = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int abc_btn_colored_text_material = 2131034115;
			
			// aapt resource value: 0x7f050004
			public const int abc_color_highlight_material = 2131034116;
			
			// aapt resource value: 0x7f050005
			public const int abc_decor_view_status_guard = 2131034117;
			
			// aapt resource value: 0x7f050006
			public const int abc_decor_view_status_guard_light = 2131034118;
			
			// aapt resource value: 0x7f050007
			public const int abc_hint_foreground_material_dark = 2131034119;
			
			// aapt resource value: 0x7f050008
			public const int abc_hint_foreground_material_light = 2131034120;
			
			// aapt resource value: 0x7f050009
			public const int abc_primary_text_disable_only_material_dark = 2131034121;
			
			// aapt resource value: 0x7f05000a
			public const int abc_primary_text_disable_only_material_light = 2131034122;
			
			// aapt resource value: 0x7f05000b
			public const int abc_primary_text_material_dark = 2131034123;
			
			// aapt resource value: 0x7f05000c
			public const int abc_primary_text_material_light = 2131034124;
			
			// aapt resource value: 0x7f05000d
			public const int abc_search_url_text = 2131034125;
			
			// aapt resource value: 0x7f05000e
			public const int abc_search_url_text_normal = 2131034126;
			
			// aapt resource value: 0x7f05000f
			public const int abc_search_url_text_pressed = 2131034127;
			
			// aapt resource value: 0x7f050010
			public const int abc_search_url_text_selected = 2131034128;
			
			// aapt resource value: 0x7f050011
			public const int abc_secondary_text_material_dark = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int abc_secondary_text_material_light = 2131034130;
			
			// aapt resource value: 0x7f050013
			public const int abc_tint_btn_checkable = 2131034131;
			
			// aapt resource value: 0x7f050014
			public const int abc_tint_default = 2131034132;
			
			// aapt resource value: 0x7f050015
			public const int abc_tint_edittext = 2131034133;
			
			// aapt resource value: 0x7f050016
			public const int abc_tint_seek_thumb = 2131034134;
			
			// aapt resource value: 0x7f050017
			public const int abc_tint_spinner = 2131034135;
			
			// aapt resource value: 0x7f050018
			public const int abc_tint_switch_track = 2131034136;
			
			// aapt resource value: 0x7f050019
			public const int accent_material_dark = 2131034137;
			
			// aapt resource value: 0x7f05001a
			public const int accent_material_light = 2131034138;
			
			// aapt resource value: 0x7f05001b
			public const int androidx_core_ripple_material_light = 2131034139;
			
			// aapt resource value: 0x7f05001c
			public const int androidx_core_secondary_text_default_material_light = 2131034140;
			
			// aapt resource value: 0x7f05001d
			public const int autocomplete_textbox_popupbackground = 2131034141;
			
			// aapt resource value: 0x7f05001e
			public const int background_floating_material_dark = 2131034142;
			
			// aapt resource value: 0x7f05001f
			public const int background_floating_material_light = 2131034143;
			
			// aapt resource value: 0x7f050020
			public const int background_material_dark = 2131034144;
			
			// aapt resource value: 0x7f050021
			public const int background_material_light = 2131034145;
			
			// aapt resource value: 0x7f050022
			public const int black = 2131034146;
			
			// aapt resource value: 0x7f050023
			public const int bright_foreground_disabled_material_dark = 2131034147;
			
			// aapt resource value: 0x7f050024
			public const int bright_foreground_disabled_material_light = 2131034148;
			
			// aapt resource value: 0x7f050025
			public const int bright_foreground_inverse_material_dark = 2131034149;
			
			// aapt resource value: 0x7f050026
			public const int bright_foreground_inverse_material_light = 2131034150;
			
			// aapt resource value: 0x7f050027
			public const int bright_foreground_material_dark = 2131034151;
			
			// aapt resource value: 0x7f050028
			public const int bright_foreground_material_light = 2131034152;
			
			// aapt resource value: 0x7f050029
			public const int browser_actions_bg_grey = 2131034153;
			
			// aapt resource value: 0x7f05002a
			public const int browser_actions_divider_color = 2131034154;
			
			// aapt resource value: 0x7f05002b
			public const int browser_actions_text_color = 2131034155;
			
			// aapt resource value: 0x7f05002c
			public const int browser_actions_title_color = 2131034156;
			
			// aapt resource value: 0x7f05002d
			public const int button_material_dark = 2131034157;
			
			// aapt resource value: 0x7f05002e
			public const int button_material_light = 2131034158;
			
			// aapt resource value: 0x7f05002f
			public const int button_red = 2131034159;
			
			// aapt resource value: 0x7f050030
			public const int buybuttonorange = 2131034160;
			
			// aapt resource value: 0x7f050031
			public const int cardview_dark_background = 2131034161;
			
			// aapt resource value: 0x7f050032
			public const int cardview_light_background = 2131034162;
			
			// aapt resource value: 0x7f050033
			public const int cardview_shadow_end_color = 2131034163;
			
			// aapt resource value: 0x7f050034
			public const int cardview_shadow_start_color = 2131034164;
			
			// aapt resource value: 0x7f050035
			public const int checkbox_themeable_attribute_color = 2131034165;
			
			// aapt resource value: 0x7f050036
			public const int checkbox_thumb_unchecked = 2131034166;
			
			// aapt resource value: 0x7f050037
			public const int checkbox_track_unchecked = 2131034167;
			
			// aapt resource value: 0x7f050038
			public const int common_google_signin_btn_text_dark = 2131034168;
			
			// aapt resource value: 0x7f050039
			public const int common_google_signin_btn_text_dark_default = 2131034169;
			
			// aapt resource value: 0x7f05003a
			public const int common_google_signin_btn_text_dark_disabled = 2131034170;
			
			// aapt resource value: 0x7f05003b
			public const int common_google_signin_btn_text_dark_focused = 2131034171;
			
			// aapt resource value: 0x7f05003c
			public const int common_google_signin_btn_text_dark_pressed = 2131034172;
			
			// aapt resource value: 0x7f05003d
			public const int common_google_signin_btn_text_light = 2131034173;
			
			// aapt resource value: 0x7f05003e
			public const int common_google_signin_btn_text_light_default = 2131034174;
			
			// aapt resource value: 0x7f05003f
			public const int common_google_signin_btn_text_light_disabled = 2131034175;
			
			// aapt resource value: 0x7f050040
			public const int common_google_signin_btn_text_light_focused = 2131034176;
			
			// aapt resource value: 0x7f050041
			public const int common_google_signin_btn_text_light_pressed = 2131034177;
			
			// aapt resource value: 0x7f050042
			public const int common_google_signin_btn_tint = 2131034178;
			
			// aapt resource value: 0x7f050043
			public const int darkorange = 2131034179;
			
			// aapt resource value: 0x7f050044
			public const int datetime_dialog_background = 2131034180;
			
			// aapt resource value: 0x7f050045
			public const int design_bottom_navigation_shadow_color = 2131034181;
			
			// aapt resource value: 0x7f050046
			public const int design_box_stroke_color = 2131034182;
			
			// aapt resource value: 0x7f050047
			public const int design_dark_default_color_background = 2131034183;
			
			// aapt resource value: 0x7f050048
			public const int design_dark_default_color_error = 2131034184;
			
			// aapt resource value: 0x7f050049
			public const int design_dark_default_color_on_background = 2131034185;
			
			// aapt resource value: 0x7f05004a
			public const int design_dark_default_color_on_error = 2131034186;
			
			// aapt resource value: 0x7f05004b
			public const int design_dark_default_color_on_primary = 2131034187;
			
			// aapt resource value: 0x7f05004c
			public const int design_dark_default_color_on_secondary = 2131034188;
			
			// aapt resource value: 0x7f05004d
			public const int design_dark_default_color_on_surface = 2131034189;
			
			// aapt resource value: 0x7f05004e
			public const int design_dark_default_color_primary = 2131034190;
			
			// aapt resource value: 0x7f05004f
			public const int design_dark_default_color_primary_dark = 2131034191;
			
			// aapt resource value: 0x7f050050
			public const int design_dark_default_color_primary_variant = 2131034192;
			
			// aapt resource value: 0x7f050051
			public const int design_dark_default_color_secondary = 2131034193;
			
			// aapt resource value: 0x7f050052
			public const int design_dark_default_color_secondary_variant = 2131034194;
			
			// aapt resource value: 0x7f050053
			public const int design_dark_default_color_surface = 2131034195;
			
			// aapt resource value: 0x7f050054
			public const int design_default_color_background = 2131034196;
			
			// aapt resource value: 0x7f050055
			public const int design_default_color_error = 2131034197;
			
			// aapt resource value: 0x7f050056
			public const int design_default_color_on_background = 2131034198;
			
			// aapt resource value: 0x7f050057
			public const int design_default_color_on_error = 2131034199;
			
			// aapt resource value: 0x7f050058
			public const int design_default_color_on_primary = 2131034200;
			
			// aapt resource value: 0x7f050059
			public const int design_default_color_on_secondary = 2131034201;
			
			// aapt resource value: 0x7f05005a
			public const int design_default_color_on_surface = 2131034202;
			
			// aapt resource value: 0x7f05005b
			public const int design_default_color_primary = 2131034203;
			
			// aapt resource value: 0x7f05005c
			public const int design_default_color_primary_dark = 2131034204;
			
			// aapt resource value: 0x7f05005d
			public const int design_default_color_primary_variant = 2131034205;
			
			// aapt resource value: 0x7f05005e
			public const int design_default_color_secondary = 2131034206;
			
			// aapt resource value: 0x7f05005f
			public const int design_default_color_secondary_variant = 2131034207;
			
			// aapt resource value: 0x7f050060
			public const int design_default_color_surface = 2131034208;
			
			// aapt resource value: 0x7f050061
			public const int design_error = 2131034209;
			
			// aapt resource value: 0x7f050062
			public const int design_fab_shadow_end_color = 2131034210;
			
			// aapt resource value: 0x7f050063
			public const int design_fab_shadow_mid_color = 2131034211;
			
			// aapt resource value: 0x7f050064
			public const int design_fab_shadow_start_color = 2131034212;
			
			// aapt resource value: 0x7f050065
			public const int design_fab_stroke_end_inner_color = 2131034213;
			
			// aapt resource value: 0x7f050066
			public const int design_fab_stroke_end_outer_color = 2131034214;
			
			// aapt resource value: 0x7f050067
			public const int design_fab_stroke_top_inner_color = 2131034215;
			
			// aapt resource value: 0x7f050068
			public const int design_fab_stroke_top_outer_color = 2131034216;
			
			// aapt resource value: 0x7f050069
			public const int design_icon_tint = 2131034217;
			
			// aapt resource value: 0x7f05006a
			public const int design_snackbar_background_color = 2131034218;
			
			// aapt resource value: 0x7f05006b
			public const int dialog_disabled_overlay = 2131034219;
			
			// aapt resource value: 0x7f05006c
			public const int dialog_large_sidebars = 2131034220;
			
			// aapt resource value: 0x7f05006d
			public const int dim_foreground_disabled_material_dark = 2131034221;
			
			// aapt resource value: 0x7f05006e
			public const int dim_foreground_disabled_material_light = 2131034222;
			
			// aapt resource value: 0x7f05006f
			public const int dim_foreground_material_dark = 2131034223;
			
			// aapt resource value: 0x7f050070
			public const int dim_foreground_material_light = 2131034224;
			
			// aapt resource value: 0x7f050071
			public const int divider_color = 2131034225;
			
			// aapt resource value: 0x7f050074
			public const int errortext_red = 2131034228;
			
			// aapt resource value: 0x7f050072
			public const int error_color_material_dark = 2131034226;
			
			// aapt resource value: 0x7f050073
			public const int error_color_material_light = 2131034227;
			
			// aapt resource value: 0x7f050075
			public const int foreground_material_dark = 2131034229;
			
			// aapt resource value: 0x7f050076
			public const int foreground_material_light = 2131034230;
			
			// aapt resource value: 0x7f050077
			public const int highlighted_text_material_dark = 2131034231;
			
			// aapt resource value: 0x7f050078
			public const int highlighted_text_material_light = 2131034232;
			
			// aapt resource value: 0x7f050079
			public const int material_blue_grey_800 = 2131034233;
			
			// aapt resource value: 0x7f05007a
			public const int material_blue_grey_900 = 2131034234;
			
			// aapt resource value: 0x7f05007b
			public const int material_blue_grey_950 = 2131034235;
			
			// aapt resource value: 0x7f05007c
			public const int material_cursor_color = 2131034236;
			
			// aapt resource value: 0x7f05007d
			public const int material_deep_teal_200 = 2131034237;
			
			// aapt resource value: 0x7f05007e
			public const int material_deep_teal_500 = 2131034238;
			
			// aapt resource value: 0x7f05007f
			public const int material_grey_100 = 2131034239;
			
			// aapt resource value: 0x7f050080
			public const int material_grey_300 = 2131034240;
			
			// aapt resource value: 0x7f050081
			public const int material_grey_50 = 2131034241;
			
			// aapt resource value: 0x7f050082
			public const int material_grey_600 = 2131034242;
			
			// aapt resource value: 0x7f050083
			public const int material_grey_800 = 2131034243;
			
			// aapt resource value: 0x7f050084
			public const int material_grey_850 = 2131034244;
			
			// aapt resource value: 0x7f050085
			public const int material_grey_900 = 2131034245;
			
			// aapt resource value: 0x7f050086
			public const int material_on_background_disabled = 2131034246;
			
			// aapt resource value: 0x7f050087
			public const int material_on_background_emphasis_high_type = 2131034247;
			
			// aapt resource value: 0x7f050088
			public const int material_on_background_emphasis_medium = 2131034248;
			
			// aapt resource value: 0x7f050089
			public const int material_on_primary_disabled = 2131034249;
			
			// aapt resource value: 0x7f05008a
			public const int material_on_primary_emphasis_high_type = 2131034250;
			
			// aapt resource value: 0x7f05008b
			public const int material_on_primary_emphasis_medium = 2131034251;
			
			// aapt resource value: 0x7f05008c
			public const int material_on_surface_disabled = 2131034252;
			
			// aapt resource value: 0x7f05008d
			public const int material_on_surface_emphasis_high_type = 2131034253;
			
			// aapt resource value: 0x7f05008e
			public const int material_on_surface_emphasis_medium = 2131034254;
			
			// aapt resource value: 0x7f05008f
			public const int material_on_surface_stroke = 2131034255;
			
			// aapt resource value: 0x7f050090
			public const int material_slider_active_tick_marks_color = 2131034256;
			
			// aapt resource value: 0x7f050091
			public const int material_slider_active_track_color = 2131034257;
			
			// aapt resource value: 0x7f050092
			public const int material_slider_halo_color = 2131034258;
			
			// aapt resource value: 0x7f050093
			public const int material_slider_inactive_tick_marks_color = 2131034259;
			
			// aapt resource value: 0x7f050094
			public const int material_slider_inactive_track_color = 2131034260;
			
			// aapt resource value: 0x7f050095
			public const int material_slider_thumb_color = 2131034261;
			
			// aapt resource value: 0x7f050096
			public const int material_timepicker_button_background = 2131034262;
			
			// aapt resource value: 0x7f050097
			public const int material_timepicker_button_stroke = 2131034263;
			
			// aapt resource value: 0x7f050099
			public const int material_timepicker_clockface = 2131034265;
			
			// aapt resource value: 0x7f050098
			public const int material_timepicker_clock_text_color = 2131034264;
			
			// aapt resource value: 0x7f05009a
			public const int material_timepicker_modebutton_tint = 2131034266;
			
			// aapt resource value: 0x7f05009b
			public const int mtrl_btn_bg_color_selector = 2131034267;
			
			// aapt resource value: 0x7f05009c
			public const int mtrl_btn_ripple_color = 2131034268;
			
			// aapt resource value: 0x7f05009d
			public const int mtrl_btn_stroke_color_selector = 2131034269;
			
			// aapt resource value: 0x7f05009e
			public const int mtrl_btn_text_btn_bg_color_selector = 2131034270;
			
			// aapt resource value: 0x7f05009f
			public const int mtrl_btn_text_btn_ripple_color = 2131034271;
			
			// aapt resource value: 0x7f0500a0
			public const int mtrl_btn_text_color_disabled = 2131034272;
			
			// aapt resource value: 0x7f0500a1
			public const int mtrl_btn_text_color_selector = 2131034273;
			
			// aapt resource value: 0x7f0500a2
			public const int mtrl_btn_transparent_bg_color = 2131034274;
			
			// aapt resource value: 0x7f0500a3
			public const int mtrl_calendar_item_stroke_color = 2131034275;
			
			// aapt resource value: 0x7f0500a4
			public const int mtrl_calendar_selected_range = 2131034276;
			
			// aapt resource value: 0x7f0500a5
			public const int mtrl_card_view_foreground = 2131034277;
			
			// aapt resource value: 0x7f0500a6
			public const int mtrl_card_view_ripple = 2131034278;
			
			// aapt resource value: 0x7f0500a7
			public const int mtrl_chip_background_color = 2131034279;
			
			// aapt resource value: 0x7f0500a8
			public const int mtrl_chip_close_icon_tint = 2131034280;
			
			// aapt resource value: 0x7f0500a9
			public const int mtrl_chip_surface_color = 2131034281;
			
			// aapt resource value: 0x7f0500aa
			public const int mtrl_chip_text_color = 2131034282;
			
			// aapt resource value: 0x7f0500ab
			public const int mtrl_choice_chip_background_color = 2131034283;
			
			// aapt resource value: 0x7f0500ac
			public const int mtrl_choice_chip_ripple_color = 2131034284;
			
			// aapt resource value: 0x7f0500ad
			public const int mtrl_choice_chip_text_color = 2131034285;
			
			// aapt resource value: 0x7f0500ae
			public const int mtrl_error = 2131034286;
			
			// aapt resource value: 0x7f0500af
			public const int mtrl_fab_bg_color_selector = 2131034287;
			
			// aapt resource value: 0x7f0500b0
			public const int mtrl_fab_icon_text_color_selector = 2131034288;
			
			// aapt resource value: 0x7f0500b1
			public const int mtrl_fab_ripple_color = 2131034289;
			
			// aapt resource value: 0x7f0500b2
			public const int mtrl_filled_background_color = 2131034290;
			
			// aapt resource value: 0x7f0500b3
			public const int mtrl_filled_icon_tint = 2131034291;
			
			// aapt resource value: 0x7f0500b4
			public const int mtrl_filled_stroke_color = 2131034292;
			
			// aapt resource value: 0x7f0500b5
			public const int mtrl_indicator_text_color = 2131034293;
			
			// aapt resource value: 0x7f0500b6
			public const int mtrl_navigation_bar_colored_item_tint = 2131034294;
			
			// aapt resource value: 0x7f0500b7
			public const int mtrl_navigation_bar_colored_ripple_color = 2131034295;
			
			// aapt resource value: 0x7f0500b8
			public const int mtrl_navigation_bar_item_tint = 2131034296;
			
			// aapt resource value: 0x7f0500b9
			public const int mtrl_navigation_bar_ripple_color = 2131034297;
			
			// aapt resource value: 0x7f0500ba
			public const int mtrl_navigation_item_background_color = 2131034298;
			
			// aapt resource value: 0x7f0500bb
			public const int mtrl_navigation_item_icon_tint = 2131034299;
			
			// aapt resource value: 0x7f0500bc
			public const int mtrl_navigation_item_text_color = 2131034300;
			
			// aapt resource value: 0x7f0500bd
			public const int mtrl_on_primary_text_btn_text_color_selector = 2131034301;
			
			// aapt resource value: 0x7f0500be
			public const int mtrl_on_surface_ripple_color = 2131034302;
			
			// aapt resource value: 0x7f0500bf
			public const int mtrl_outlined_icon_tint = 2131034303;
			
			// aapt resource value: 0x7f0500c0
			public const int mtrl_outlined_stroke_color = 2131034304;
			
			// aapt resource value: 0x7f0500c1
			public const int mtrl_popupmenu_overlay_color = 2131034305;
			
			// aapt resource value: 0x7f0500c2
			public const int mtrl_scrim_color = 2131034306;
			
			// aapt resource value: 0x7f0500c3
			public const int mtrl_tabs_colored_ripple_color = 2131034307;
			
			// aapt resource value: 0x7f0500c4
			public const int mtrl_tabs_icon_color_selector = 2131034308;
			
			// aapt resource value: 0x7f0500c5
			public const int mtrl_tabs_icon_color_selector_colored = 2131034309;
			
			// aapt resource value: 0x7f0500c6
			public const int mtrl_tabs_legacy_text_color_selector = 2131034310;
			
			// aapt resource value: 0x7f0500c7
			public const int mtrl_tabs_ripple_color = 2131034311;
			
			// aapt resource value: 0x7f0500c9
			public const int mtrl_textinput_default_box_stroke_color = 2131034313;
			
			// aapt resource value: 0x7f0500ca
			public const int mtrl_textinput_disabled_color = 2131034314;
			
			// aapt resource value: 0x7f0500cb
			public const int mtrl_textinput_filled_box_default_background_color = 2131034315;
			
			// aapt resource value: 0x7f0500cc
			public const int mtrl_textinput_focused_box_stroke_color = 2131034316;
			
			// aapt resource value: 0x7f0500cd
			public const int mtrl_textinput_hovered_box_stroke_color = 2131034317;
			
			// aapt resource value: 0x7f0500c8
			public const int mtrl_text_btn_text_color_selector = 2131034312;
			
			// aapt resource value: 0x7f0500ce
			public const int notification_action_color_filter = 2131034318;
			
			// aapt resource value: 0x7f0500cf
			public const int notification_icon_bg_color = 2131034319;
			
			// aapt resource value: 0x7f0500d0
			public const int notification_material_background_media_default_color = 2131034320;
			
			// aapt resource value: 0x7f0500d1
			public const int preference_fallback_accent_color = 2131034321;
			
			// aapt resource value: 0x7f0500d2
			public const int primary = 2131034322;
			
			// aapt resource value: 0x7f0500d3
			public const int primaryDark = 2131034323;
			
			// aapt resource value: 0x7f0500d4
			public const int primary_app = 2131034324;
			
			// aapt resource value: 0x7f0500d5
			public const int primary_dark_material_dark = 2131034325;
			
			// aapt resource value: 0x7f0500d6
			public const int primary_dark_material_light = 2131034326;
			
			// aapt resource value: 0x7f0500d7
			public const int primary_material_dark = 2131034327;
			
			// aapt resource value: 0x7f0500d8
			public const int primary_material_light = 2131034328;
			
			// aapt resource value: 0x7f0500d9
			public const int primary_text_default_material_dark = 2131034329;
			
			// aapt resource value: 0x7f0500da
			public const int primary_text_default_material_light = 2131034330;
			
			// aapt resource value: 0x7f0500db
			public const int primary_text_disabled_material_dark = 2131034331;
			
			// aapt resource value: 0x7f0500dc
			public const int primary_text_disabled_material_light = 2131034332;
			
			// aapt resource value: 0x7f0500dd
			public const int radiobutton_themeable_attribute_color = 2131034333;
			
			// aapt resource value: 0x7f0500de
			public const int red = 2131034334;
			
			// aapt resource value: 0x7f0500df
			public const int ripple_material_dark = 2131034335;
			
			// aapt resource value: 0x7f0500e0
			public const int ripple_material_light = 2131034336;
			
			// aapt resource value: 0x7f0500e1
			public const int search_text_background = 2131034337;
			
			// aapt resource value: 0x7f0500e2
			public const int secondary_text_default_material_dark = 2131034338;
			
			// aapt resource value: 0x7f0500e3
			public const int secondary_text_default_material_light = 2131034339;
			
			// aapt resource value: 0x7f0500e4
			public const int secondary_text_disabled_material_dark = 2131034340;
			
			// aapt resource value: 0x7f0500e5
			public const int secondary_text_disabled_material_light = 2131034341;
			
			// aapt resource value: 0x7f0500e6
			public const int switch_thumb_disabled_material_dark = 2131034342;
			
			// aapt resource value: 0x7f0500e7
			public const int switch_thumb_disabled_material_light = 2131034343;
			
			// aapt resource value: 0x7f0500e8
			public const int switch_thumb_material_dark = 2131034344;
			
			// aapt resource value: 0x7f0500e9
			public const int switch_thumb_material_light = 2131034345;
			
			// aapt resource value: 0x7f0500ea
			public const int switch_thumb_normal_material_dark = 2131034346;
			
			// aapt resource value: 0x7f0500eb
			public const int switch_thumb_normal_material_light = 2131034347;
			
			// aapt resource value: 0x7f0500ec
			public const int test_mtrl_calendar_day = 2131034348;
			
			// aapt resource value: 0x7f0500ed
			public const int test_mtrl_calendar_day_selected = 2131034349;
			
			// aapt resource value: 0x7f0500ee
			public const int textbox_background = 2131034350;
			
			// aapt resource value: 0x7f0500ef
			public const int tooltip_background_dark = 2131034351;
			
			// aapt resource value: 0x7f0500f0
			public const int tooltip_background_light = 2131034352;
			
			// aapt resource value: 0x7f0500f1
			public const int white = 2131034353;
			
			// aapt resource value: 0x7f0500f2
			public const int widget_agenda_bg = 2131034354;
			
			// aapt resource value: 0x7f0500f3
			public const int widget_month_bg = 2131034355;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
	}
}
#pragma warning restore 1591
