/*
 * Keeps UI text for two languages, "EN" and "HR", in a static two-level dictionary keyed first by
 * language code and then by text key. Init fills both tables once. T looks a key up in the current
 * language and returns a fixed marker when either level is missing. SetLanguage swaps the current
 * code between two static events, so listeners can act before and after the switch. Templates keep
 * {0}-style placeholders and are returned unformatted.
 */
using System.Collections.Generic;
using UnityEngine;


public static class Language {
	/// <summary>
	/// SetLanguage raises these events. Each stays null until a listener is added, which is why
	/// SetLanguage checks for null before invoking. Adding the same listener twice makes it run
	/// twice per change.
	/// </summary>
	public static event System.Action LanguageBefore;
	public static event System.Action LanguageAfter;
	/// <summary>
	/// The starting language: current takes this value when the class is first used, so T reads the
	/// EN table until SetLanguage is called.
	/// </summary>
	static string DEFAULT = "EN";
	/// <summary>
	/// Holds a code, not a table; nothing checks that a table exists for it.
	/// </summary>
	static string current = DEFAULT;

	/// <summary>
	/// Fills both tables. It must run before T, or every lookup returns the marker because strings
	/// is still empty. A second call throws ArgumentException from Dictionary.Add because "EN" is
	/// already present, so it has to run only once. The same exception would come from adding one
	/// key twice within a language.
	/// </summary>
	public static void Init() {
		// Each language gets its inner dictionary before any of its keys are added, because the
		// indexer strings["EN"] throws KeyNotFoundException for a missing language.
		strings.Add("EN", new Dictionary<string, string>());
		strings.Add("HR", new Dictionary<string, string>());
		// Keys share prefixes such as main_menu_, arena_, settings_ and quest_. Lookups match the
		// whole key exactly and case-sensitively, so main_menu_title and Main_menu_title would be
		// different keys.
		strings["EN"].Add("main_menu_title", "Main menu");
		strings["EN"].Add("main_menu_daily_reward_title", "Daily reward");
		strings["EN"].Add("main_menu_daily_reward_title_available", "Daily reward available");
		strings["EN"].Add("main_menu_daily_reward_title_collected", "Daily reward collected");
		strings["EN"].Add("main_menu_daily_reward_collect", "collect");
		strings["EN"].Add("main_menu_daily_challenges_title", "Daily challenges");
		// This template holds two placeholders, with the completed count first:
		// String.Format(T(key), 2, 5) gives "2/5 Completed" in EN.
		strings["EN"].Add("main_menu_daily_challenges_completed", "{0}/{1} Completed");
		strings["EN"].Add("main_menu_daily_challenges_completed_no_format", "completed");
		strings["EN"].Add("main_menu_daily_challenges_available", "Daily challenge available");
		strings["EN"].Add("main_menu_daily_challenges_completed_whole", "Daily challenge completed");
		strings["EN"].Add("main_menu_daily_challenges_reward", "reward");
		strings["EN"].Add("main_menu_story_mode_title", "Story mode");
		strings["EN"].Add("main_menu_story_mode_play", "Play");
		strings["EN"].Add("main_menu_story_mode_continue", "Play");
		strings["EN"].Add("main_menu_space_arena_title", "Space arena");
		strings["EN"].Add("main_menu_space_arena_position", "Current position");
		strings["EN"].Add("main_menu_space_arena_race", "race!");
		strings["EN"].Add("main_menu_space_arena_level_requirement", "Level 6 Required");
		strings["EN"].Add("main_menu_space_arena_restarting_in", "Next arena in");
		strings["EN"].Add("main_menu_space_arena_starting_in", "Starting in");
		strings["EN"].Add("main_menu_space_arena_closing_in", "Closing in");
		strings["EN"].Add("main_menu_space_arena_closed", "closed");
		strings["EN"].Add("main_menu_space_arena_results", "results");
		// A \n in a literal becomes a real line break in the returned string, so the label shows
		// two lines without wrapping of its own.
		strings["EN"].Add("main_menu_space_arena_intergalactic_rabbits", "Intergalactic\nrabbits");
		strings["EN"].Add("main_menu_space_arena_friends_inside", "Friends\ninside");
		strings["EN"].Add("main_menu_space_arena_domestic_heroes", "Domestic\nheroes");
		strings["EN"].Add("main_menu_space_arena_intergalactic_position", "Intergalactic\nposition");
		strings["EN"].Add("main_menu_space_arena_friends_position", "vs Friends");
		strings["EN"].Add("main_menu_space_arena_domestic_position", "vs Country");
		strings["EN"].Add("main_menu_space_arena_vs_galaxy", "vs Galaxy");
		strings["EN"].Add("help_title", "Help");
		strings["EN"].Add("help_content_daily_rewards", "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Nulla vitae augue quis lacus varius mollis sed eget mauris. Pellentesque elit diam, aliquet nec massa ut, finibus gravida turpis.");
		strings["EN"].Add("help_content_story_mode", "Duis sit amet enim tortor. Proin semper quam id volutpat consectetur. Ut id fringilla ex. Vestibulum ante ipsum primis in faucibus orci luctus et ultrices posuere cubilia Curae.");
		strings["EN"].Add("help_content_space_arena", "Nam eget iaculis nisl. Aenean maximus, nunc ut lobortis blandit, urna nibh vulputate dolor, vel vehicula eros lorem a diam. Fusce vitae augue eget erat dignissim maximus a non ipsum.");
		strings["EN"].Add("help_learn_more_caption", "Learn more");
		strings["EN"].Add("arena_watch_best_global", "The best & you");
		strings["EN"].Add("arena_watch_best_country", "Patriots & you");
		strings["EN"].Add("arena_watch_best_friends", "BFFs & you");
		strings["EN"].Add("arena_summary_title", "Arena summary");
		strings["EN"].Add("arena_summary_ad_button", "Refund ticket\n(watch ad)");
		strings["EN"].Add("arena_summary_skip_button", "skip");
		strings["EN"].Add("arena_summary_best_run_text", "Best run");
		strings["EN"].Add("arena_summary_last_run_text", "Last run");
		strings["EN"].Add("arena_summary_current_position", "Current position");
		// {0} is the only placeholder: formatting with 3 gives "Worse than 3 friends".
		strings["EN"].Add("arena_summary_worse_than", "Worse than {0} friends");
		strings["EN"].Add("arena_summary_better_than", "Better than {0} friends");
		strings["EN"].Add("arena_main_next_arena_in", "NEXT ARENA in");
		strings["EN"].Add("arena_finished", "Arena finished");
		strings["EN"].Add("arena_completed", "Completed!");
		strings["EN"].Add("arena_position", "Position");
		strings["EN"].Add("arena_rewards", "Your rewards");
		strings["EN"].Add("arena_race", "Race");
		strings["EN"].Add("arena_friend", "Friend!");
		strings["EN"].Add("arena_continue", "Continue");
		strings["EN"].Add("arena_next", "Next");
		strings["EN"].Add("arena_header_title", "The space arena");
		strings["EN"].Add("story_header_title", "The space challenge");
		strings["EN"].Add("watch_best", "Watch best");
		// Formatting with 4 gives "Level 4" here and "Nivo 4" from the HR table.
		strings["EN"].Add("level_number", "Level {0}");
		strings["EN"].Add("level_name", "TOOTHFAIRY LOVES YOU");
		strings["EN"].Add("level_info_quest_completed", "Quests completed ({0}/{1})");
		strings["EN"].Add("level_info_rehearsal", "Space Quest ({0})");
		// The amount goes into {0}: with 150 this reads "gimme 150 gold!".
		strings["EN"].Add("gold_received_ad_text", "gimme {0} gold!");
		strings["EN"].Add("gold_received_back_text", "{0} gold is fine :/");
		// The <b> tags pass through T untouched and render as bold only in a text component that
		// interprets rich text. The key is spelled gold_recieved_, unlike gold_received_ above,
		// and callers must use each spelling exactly as written.
		strings["EN"].Add("gold_recieved_under_ad_text", "You <b>watch the ad</b>, we <b>multiply</b> your <b>gold by {0}.</b>\nYou win, we win. Everybody is a winner!");
		strings["EN"].Add("gold_recieved_under_ad_text_zero", "<b>Space Rabbits can find value everywhere.</b>\nEven if you, obviously, can't.");
		strings["EN"].Add("shop_free_epic_skin", "Free epic skin");
		strings["EN"].Add("daily_reward_gold", "{0} gold");
		strings["EN"].Add("daily_reward", "Daily reward");
		strings["EN"].Add("daily_reward_next_reward", "Next reward in");
		strings["EN"].Add("daily_challenges", "Daily challenges");
		strings["EN"].Add("daily_challenges_completed", "Completed");
		strings["EN"].Add("daily_challenges_next_challenge", "Next challenge in");
		strings["EN"].Add("daily_challenges_failed", "Failed");
		strings["EN"].Add("profile_bio_tab", "Bio");
		strings["EN"].Add("profile_bio_header_title", "Rabbit Log");
		// The \" escape yields a plain quote character, so the stored value is Dossier "Jump".
		strings["EN"].Add("profile_bio_header_details", "Dossier \"Jump\"");
		strings["EN"].Add("profile_bio_content_title", "Start of file");
		strings["EN"].Add("profile_bio_content_footer", "End of file (FOR NOW)");
		strings["EN"].Add("pause", "Pause");
		strings["EN"].Add("profile_trophies_tab", "Trophies");
		strings["EN"].Add("profile_trophies_epic", "Epic");
		strings["EN"].Add("profile_trophies_common", "Common");
		strings["EN"].Add("profile_trophies_rare", "Rare");
		strings["EN"].Add("profile_arena_tab", "Arena");
		strings["EN"].Add("profile_arena_tab_points", "Arena points");
		strings["EN"].Add("profile_arena_tab_history", "Arena history");
		strings["EN"].Add("profile_opera_tab", "Space Race");
		strings["EN"].Add("profile_bestest_tab", "The bestest");
		strings["EN"].Add("basic_grapple_jump", "JUMP &\nthen...");
		strings["EN"].Add("basic_grapple_hold", "HOLD THIS!");
		strings["EN"].Add("main_menu_daily_arena", "Arena");
		strings["EN"].Add("main_menu_daily_opera", "Space Race");
		strings["EN"].Add("main_menu_all", "All");
		strings["EN"].Add("main_menu_updates", "Updates in:");
		strings["EN"].Add("main_menu_achievements", "Trophies");
		strings["EN"].Add("main_menu_hi_scores", "Hi-scores");
		// Formatting with 5 gives "5 tickets". The _unlimited key below has no placeholder, so
		// formatting leaves it unchanged.
		strings["EN"].Add("shop_arena_ticket_amount", "{0} tickets");
		strings["EN"].Add("shop_arena_ticket_amount_unlimited", "Unlimited tickets");
		strings["EN"].Add("shop_helium_title", "Gas station");
		strings["EN"].Add("not_tall_nope", "Nope.");
		strings["EN"].Add("not_tall_this_tall", "You have to be THIS tall to enter.");
		// Non-ASCII characters such as the curly apostrophe are stored as ordinary string content;
		// whether they display depends on the font of the component showing them.
		strings["EN"].Add("not_tall_safety", "It’s for your own safety.");
		strings["EN"].Add("not_tall_sincerely", "Sincerely yours,");
		strings["EN"].Add("not_tall_completed", "completed");
		strings["EN"].Add("not_tall_not_completed", "NOT completed");
		strings["EN"].Add("not_tall_you", "You");
		strings["EN"].Add("not_tall_level_6", "Level 6: Deja Vu");
		// Formatting with 120 gives "120 XP".
		strings["EN"].Add("xp_suffix", "{0} XP");
		strings["EN"].Add("settings", "Settings");
		strings["EN"].Add("settings_main_title", "Nobody expects");
		strings["EN"].Add("settings_main_footer", "Spanish inquisition");
		strings["EN"].Add("settings_tldr_title", "tl;dr");
		strings["EN"].Add("settings_tldr_footer", "End of tl;dr");
		strings["EN"].Add("settings_credits", "Credits");
		strings["EN"].Add("settings_privacy_policy", "Privacy policy");
		strings["EN"].Add("settings_tos", "Terms of Service");
		strings["EN"].Add("settings_legal", "Legal stuff");
		strings["EN"].Add("settings_language", "Language");
		strings["EN"].Add("settings_help", "How to play");
		strings["EN"].Add("settings_main_notifications_disabled", "Enable notifications");
		strings["EN"].Add("settings_main_notifications_enabled", "Disable notifications");
		strings["EN"].Add("quests_dont_loose_candy", "Don't loose candy!");
		strings["EN"].Add("quests_dont_loose_candy_description", "No respawns on the checkpoints!");
		strings["EN"].Add("quests_all_coins", "Get ALL the coins");
		strings["EN"].Add("quests_all_coins_description", "Get every single coin in a single run");
		// {0} is a number of seconds: 45 gives "Faster than 45 seconds".
		strings["EN"].Add("quest_par_time", "Faster than {0} seconds");
		strings["EN"].Add("quest_par_time_description", "Helmet on, fear off");
		strings["EN"].Add("quest_all_quests", "All quests finished");
		// An empty value still counts as a defined key, so T returns an empty string here rather
		// than the not-defined marker.
		strings["EN"].Add("quest_all_quests_description", "");
		strings["EN"].Add("shop_helium_single_title", "Pocket pack");
		strings["EN"].Add("shop_helium_single_description", "Standard SRiS emergency quantity.");
		strings["EN"].Add("shop_helium_flower_title", "Space flower pack");
		strings["EN"].Add("shop_helium_flower_description", "Obligatory for Space Dates. Not immune vs friend-zone, tho.");
		strings["EN"].Add("shop_helium_duckton_title", "Duckton pack");
		strings["EN"].Add("shop_helium_duckton_description", "For Space Misfits who ride with style.");
		strings["EN"].Add("shop_helium_pool_title", "Pool of Helium3");
		strings["EN"].Add("shop_helium_pool_description", "Easier than swimming in gold. Take X-rad first, tho.");
		// {0} is the multiplier in this sentence: 2 gives "...we multiply your gold by 2. ...".
		strings["EN"].Add("daily_reward_ad_footer_text", "You watch the ad, we multiply your gold by {0}. You win, we win. Everybody is a winner!");
		strings["EN"].Add("daily_reward_ad_button_text", "Gimme {0} gold!");
		strings["EN"].Add("next_level_name", "Next level in");
		strings["EN"].Add("lootbox_lootbox_acquired", "Lootbox acquired");
		strings["EN"].Add("arena_unlock_unlocked", "Unlocked!");
		// These two keys name the languages. Looked up while HR is current, they come back as
		// "Engleski" and "Hrvatski".
		strings["EN"].Add("language_english", "English");
		strings["EN"].Add("language_croatian", "Croatian");
		strings["EN"].Add("choose_meh_choose", "Choose your M.E.H.");
		strings["EN"].Add("choose_meh_choose_one", "Choose one");
		strings["EN"].Add("choose_meh_good_choice", "Good choice");
		strings["EN"].Add("achievement_overlay_text", "Trophy earned");
		strings["EN"].Add("facebook_connect_with_friends", "Connect the Facebook,\nsave the progress.");
		strings["EN"].Add("facebook_better_with_friends", "Cross device user saving/restoring… and playing vs friends.\nTwo for one!");
		strings["EN"].Add("arena_lootbox_info", "*Reward is available after current Space Arena finishes");
		// The HR block adds the same 152 keys as the EN block, in a different order, and order
		// does not matter for dictionary lookup. T has no fallback from HR to EN, so a key left
		// out here would show the not-defined marker in HR only.
		strings["HR"].Add("main_menu_title", "Glavni Izbornik");
		strings["HR"].Add("main_menu_daily_reward_title", "Dnevna Nagrada");
		strings["HR"].Add("main_menu_daily_reward_title_available", "Dnevna nagrada spremna");
		strings["HR"].Add("main_menu_daily_reward_title_collected", "Dnevna nagrada pokupljena");
		strings["HR"].Add("main_menu_daily_reward_collect", "pokupi");
		strings["HR"].Add("main_menu_daily_challenges_title", "Dnevni izazovi");
		// The placeholder order stays the same while the words move: formatting with 2 and 5 gives
		// "Zavrseno 2/5", so callers pass the same arguments for both languages.
		strings["HR"].Add("main_menu_daily_challenges_completed", "Zavrseno {0}/{1}");
		strings["HR"].Add("main_menu_daily_challenges_completed_no_format", "zavrseno");
		strings["HR"].Add("main_menu_daily_challenges_available", "Dnevni izazov spreman");
		strings["HR"].Add("main_menu_daily_challenges_completed_whole", "Dnevni izazov zavrsen");
		strings["HR"].Add("main_menu_daily_challenges_reward", "nagrada");
		strings["HR"].Add("main_menu_story_mode_title", "Svemirska prica");
		strings["HR"].Add("main_menu_story_mode_play", "Igraj");
		strings["HR"].Add("main_menu_story_mode_continue", "Igraj");
		strings["HR"].Add("main_menu_space_arena_title", "Svemirska arena");
		strings["HR"].Add("main_menu_space_arena_position", "Trenutna pozicija");
		strings["HR"].Add("main_menu_space_arena_race", "Trkaj se!");
		strings["HR"].Add("main_menu_space_arena_level_requirement", "Minimum level 6");
		strings["HR"].Add("main_menu_space_arena_restarting_in", "Nova arena za");
		strings["HR"].Add("main_menu_space_arena_starting_in", "Pocinje za");
		strings["HR"].Add("main_menu_space_arena_closing_in", "Zatvara se za");
		strings["HR"].Add("main_menu_space_arena_closed", "Zatvoreno");
		strings["HR"].Add("main_menu_space_arena_results", "Rezultati");
		strings["HR"].Add("main_menu_space_arena_intergalactic_rabbits", "Intergalakticki\nzecevi");
		strings["HR"].Add("main_menu_space_arena_friends_inside", "Prijatelja\nigralo");
		strings["HR"].Add("main_menu_space_arena_domestic_heroes", "Narodni\nheroji");
		strings["HR"].Add("main_menu_space_arena_intergalactic_position", "Intergalakticka\npozicija");
		strings["HR"].Add("main_menu_space_arena_friends_position", "Prijatelji");
		strings["HR"].Add("main_menu_space_arena_domestic_position", "Zemljaci");
		strings["HR"].Add("main_menu_space_arena_vs_galaxy", "Galaksija");
		strings["HR"].Add("not_tall_nope", "Ne.");
		strings["HR"].Add("not_tall_this_tall", "Moras biti barem OVOLIKO visok.");
		strings["HR"].Add("not_tall_safety", "Za tvoje dobro.");
		strings["HR"].Add("not_tall_sincerely", "Srdacno vasi,");
		strings["HR"].Add("not_tall_completed", "zavrsena");
		strings["HR"].Add("not_tall_not_completed", "NIJE zavrsena");
		strings["HR"].Add("not_tall_you", "Ti");
		strings["HR"].Add("not_tall_level_6", "Staza 6: Deja Vu");
		strings["HR"].Add("help_title", "Pomoć");
		strings["HR"].Add("help_content_daily_rewards", "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Nulla vitae augue quis lacus varius mollis sed eget mauris. Pellentesque elit diam, aliquet nec massa ut, finibus gravida turpis.");
		strings["HR"].Add("help_content_story_mode", "Duis sit amet enim tortor. Proin semper quam id volutpat consectetur. Ut id fringilla ex. Vestibulum ante ipsum primis in faucibus orci luctus et ultrices posuere cubilia Curae.");
		strings["HR"].Add("help_content_space_arena", "Nam eget iaculis nisl. Aenean maximus, nunc ut lobortis blandit, urna nibh vulputate dolor, vel vehicula eros lorem a diam. Fusce vitae augue eget erat dignissim maximus a non ipsum.");
		strings["HR"].Add("help_learn_more_caption", "Saznaj vise");
		strings["HR"].Add("arena_watch_best_global", "Najbolji i ti");
		strings["HR"].Add("arena_watch_best_country", "Patrioti i ti");
		strings["HR"].Add("arena_watch_best_friends", "Frendovi i ti");
		strings["HR"].Add("arena_summary_title", "Rezultati arene");
		strings["HR"].Add("arena_summary_ad_button", "Povrati ulaznicu\n(Pogledaj reklamu)");
		strings["HR"].Add("arena_summary_skip_button", "preskoci");
		strings["HR"].Add("arena_summary_best_run_text", "Najbolji pokusaj");
		strings["HR"].Add("arena_summary_last_run_text", "Zadnji pokusaj");
		strings["HR"].Add("arena_summary_current_position", "Trenutna pozicija");
		strings["HR"].Add("arena_summary_worse_than", "Lošiji od {0} prijatelja");
		strings["HR"].Add("arena_summary_better_than", "Bolji od {0} prijatelja");
		strings["HR"].Add("arena_main_next_arena_in", "SLIJEDEĆA ARENA za");
		strings["HR"].Add("arena_completed", "Završena!");
		strings["HR"].Add("arena_finished", "Arena je završena");
		strings["HR"].Add("arena_position", "Pozicija");
		strings["HR"].Add("arena_rewards", "Tvoje nagrade");
		strings["HR"].Add("arena_race", "Utrka");
		strings["HR"].Add("arena_friend", "Prijatelj!");
		strings["HR"].Add("arena_continue", "Nastavi");
		strings["HR"].Add("arena_next", "Dalje");
		strings["HR"].Add("arena_header_title", "Svemirska arena");
		strings["HR"].Add("story_header_title", "Svemirska Utrka");
		strings["HR"].Add("watch_best", "Pogledaj najbrže");
		strings["HR"].Add("level_number", "Nivo {0}");
		strings["HR"].Add("level_name", "Zubić vila te voli");
		strings["HR"].Add("level_info_quest_completed", "Rijeseni zadaci ({0}/{1})");
		strings["HR"].Add("level_info_rehearsal", "Svemirski zadaci ({0})");
		strings["HR"].Add("gold_received_ad_text", "Daj {0} zlatnika!");
		strings["HR"].Add("gold_received_back_text", "{0} zlatnika je dovoljno :/");
		// This HR counterpart of the rich-text template uses the same key spelling, the same {0}
		// and the same <b> tags, so one Format call works for both languages.
		strings["HR"].Add("gold_recieved_under_ad_text", "<b>Pogledaj reklamu</b>, i mi ti <b>povecamo</b> dobitak <b>zlatnika {0} puta.</b>\nVi dobivate, mi dobivamo, svi su pobjednici!");
		strings["HR"].Add("gold_recieved_under_ad_text_zero", "<b>Svemirski Zečevi</b> ne znaju množiti s nulom,\nzato su i tako napredni.");
		strings["HR"].Add("shop_free_epic_skin", "Besplatni epic skin");
		strings["HR"].Add("daily_reward_gold", "{0} zlatnika");
		strings["HR"].Add("daily_reward", "Dnevna nagrada");
		strings["HR"].Add("daily_reward_next_reward", "Slijedeca nagrada za");
		strings["HR"].Add("daily_challenges", "Dnevni izazov");
		strings["HR"].Add("daily_challenges_completed", "Zavrseno");
		strings["HR"].Add("daily_challenges_next_challenge", "Slijedeci izazov za");
		strings["HR"].Add("daily_challenges_failed", "Neuspjesno");
		strings["HR"].Add("profile_bio_tab", "Biologija");
		strings["HR"].Add("profile_bio_header_title", "Zecji dnevnik");
		strings["HR"].Add("profile_bio_header_details", "Poglavlje \"Skok\"");
		strings["HR"].Add("profile_bio_content_title", "Pocetak datoteke");
		strings["HR"].Add("profile_bio_content_footer", "Kraj datoteke (za sad)");
		strings["HR"].Add("pause", "Pauza");
		strings["HR"].Add("profile_trophies_tab", "Trofeji");
		strings["HR"].Add("profile_trophies_epic", "Epski");
		strings["HR"].Add("profile_trophies_common", "Obicni");
		strings["HR"].Add("profile_trophies_rare", "Rijetki");
		strings["HR"].Add("profile_arena_tab", "Arena");
		strings["HR"].Add("profile_arena_tab_points", "Arena bodovi");
		strings["HR"].Add("profile_arena_tab_history", "Povijest arena");
		strings["HR"].Add("profile_opera_tab", "Utrka");
		strings["HR"].Add("profile_bestest_tab", "Najnajbolji");
		strings["HR"].Add("basic_grapple_jump", "SKOCI i...");
		strings["HR"].Add("basic_grapple_hold", "DRZI STROP!");
		// Formatting with 5 gives "5 ulazinca".
		strings["HR"].Add("shop_arena_ticket_amount", "{0} ulazinca");
		strings["HR"].Add("shop_arena_ticket_amount_unlimited", "Beskonacno ulaznica");
		strings["HR"].Add("shop_helium_title", "Benzinska");
		strings["HR"].Add("main_menu_daily_arena", "Arena");
		strings["HR"].Add("main_menu_daily_opera", "Svemirska Utrka");
		strings["HR"].Add("main_menu_all", "Sve skupa");
		strings["HR"].Add("main_menu_updates", "Novi izracun za:");
		strings["HR"].Add("main_menu_achievements", "Trofeji");
		strings["HR"].Add("main_menu_hi_scores", "Bodovi");
		// This value is identical in both languages but is defined in each, because T never looks
		// outside the current table.
		strings["HR"].Add("xp_suffix", "{0} XP");
		strings["HR"].Add("settings", "Postavke");
		strings["HR"].Add("settings_main_title", "Nitko ne ocekuje");
		strings["HR"].Add("settings_main_footer", "Spanjolsku inkviziciju");
		strings["HR"].Add("settings_tldr_title", "tl;dr");
		strings["HR"].Add("settings_tldr_footer", "Kraj tl;dr");
		strings["HR"].Add("settings_credits", "Zahvale");
		strings["HR"].Add("settings_privacy_policy", "Zastita privatnosti");
		strings["HR"].Add("settings_tos", "Uvijeti koristenja");
		strings["HR"].Add("settings_legal", "Legalne stvari");
		strings["HR"].Add("settings_language", "Jezik");
		strings["HR"].Add("settings_help", "Kako se igra");
		strings["HR"].Add("settings_main_notifications_disabled", "Upali notifikacije");
		strings["HR"].Add("settings_main_notifications_enabled", "Ugasi notifikacije");
		strings["HR"].Add("quests_dont_loose_candy", "Nemoj izgubit bombone!");
		strings["HR"].Add("quests_dont_loose_candy_description", "Nemoj da ti se bomboni otope!");
		strings["HR"].Add("quests_all_coins", "Pokupi SVE novcice");
		strings["HR"].Add("quests_all_coins_description", "Pokupi sve novcice u jednom prolazu");
		// Formatting with 45 gives "Zavrsi u manje od 45 sekundi".
		strings["HR"].Add("quest_par_time", "Zavrsi u manje od {0} sekundi");
		strings["HR"].Add("quest_par_time_description", "Glavom naprijed, grlom u jagode");
		strings["HR"].Add("quest_all_quests", "Zavrsi sve izazove");
		strings["HR"].Add("quest_all_quests_description", "");
		strings["HR"].Add("shop_helium_single_title", "Pocket pack");
		strings["HR"].Add("shop_helium_single_description", "Standard SRiS emergency quantity.");
		strings["HR"].Add("shop_helium_flower_title", "Space flower pack");
		strings["HR"].Add("shop_helium_flower_description", "Obligatory for Space Dates. Not immune vs friend-zone, tho.");
		strings["HR"].Add("shop_helium_duckton_title", "Duckton pack");
		strings["HR"].Add("shop_helium_duckton_description", "For Space Misfits who ride with style.");
		strings["HR"].Add("shop_helium_pool_title", "Pool of Helium3");
		strings["HR"].Add("shop_helium_pool_description", "Easier than swimming in gold. Take X-rad first, tho.");
		strings["HR"].Add("daily_reward_ad_footer_text", "Pogledas reklamu, mi ti damo {0} puta vise para, prijatelji ko sto smo bili!");
		strings["HR"].Add("daily_reward_ad_button_text", "Daj {0} zlata!");
		strings["HR"].Add("next_level_name", "Slijedeci nivo za");
		strings["HR"].Add("arena_unlock_unlocked", "Otkljucana!");
		strings["HR"].Add("lootbox_lootbox_acquired", "Osvojena skrinja");
		strings["HR"].Add("language_english", "Engleski");
		strings["HR"].Add("language_croatian", "Hrvatski");
		strings["HR"].Add("choose_meh_choose", "Izaberi svog M.E.H.-a");
		strings["HR"].Add("choose_meh_choose_one", "Izaberi jednog");
		strings["HR"].Add("choose_meh_good_choice", "Dobar izbor");
		strings["HR"].Add("achievement_overlay_text", "Zaraden trofej");
		strings["HR"].Add("facebook_connect_with_friends", "Povezi se sa prijateljima!");
		strings["HR"].Add("facebook_better_with_friends", "Sa prijateljima je uvijek zabavnije.");
		strings["HR"].Add("arena_lootbox_info", "*Nagrada ce doci kad arena zavrsi");
	}

	/// <summary>
	/// Returns the stored code exactly as SetLanguage received it, even if no table exists for it.
	/// </summary>
	public static string GetCurrentLanguage() {
		return current;
	}

	/// <summary>
	/// Raises LanguageBefore, switches current, then raises LanguageAfter. The code is not checked:
	/// SetLanguage("DE") makes every T call return the marker until a known code is set again.
	/// Setting the code that is already current still raises both events.
	/// </summary>
	public static void SetLanguage(string language) {
		// This runs while the old code is still current, so listeners here see the old texts from
		// T.
		if (LanguageBefore != null) LanguageBefore();
		current = language;
		// This runs after the switch, so T already returns texts in the new language and labels
		// can refresh from it.
		if (LanguageAfter != null) LanguageAfter();
	}

	/// <summary>
	/// T does a two-step lookup: first the table for current, then the key within it. With current
	/// "HR", T("pause") returns "Pauza". T("no_such_key"), and any key under an unknown language,
	/// return TRANSLATION_KEY_NOT_DEFINED. Placeholders are left in place for the caller to fill.
	/// </summary>
	public static string T(string key) {
		// Both ContainsKey checks run before the indexers, so a missing language or key never
		// throws KeyNotFoundException. A null key still throws ArgumentNullException from
		// ContainsKey, and so does any lookup after SetLanguage(null).
		return strings.ContainsKey(current) && strings[current].ContainsKey(key) ? strings[current][key] : "TRANSLATION_KEY_NOT_DEFINED";
	}

	/// <summary>
	/// These four wrappers do the same as += and -= on the public events. Removing a listener that
	/// was never added leaves the event unchanged, and removing the last one sets the event back to
	/// null.
	/// </summary>
	public static void AddLanguageBeforeChangeListener(System.Action listener) {
		LanguageBefore += listener;
	}

	public static void RemoveLanguageBeforeChangeListener(System.Action listener) {
		LanguageBefore -= listener;
	}

	public static void AddLanguageAfterChangeListener(System.Action listener) {
		LanguageAfter += listener;
	}

	public static void RemoveLanguageAfterChangeListener(System.Action listener) {
		LanguageAfter -= listener;
	}

	/// <summary>
	/// Although declared last, this field is ready before Init runs: static field initializers run
	/// when the class is first used, before any static method body. The outer key is the language
	/// code and the inner key is the text key.
	/// </summary>
	static Dictionary<string, Dictionary<string, string> > strings = new Dictionary<string, Dictionary<string, string> >();
}
