// Stands in for the scene files: the objects the scripts enumerate rather than name, and inspector values they read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
	internal static class SceneObjects
	{
		/// Scenes and prefabs ("Prefabs/Name", paths from "Name"). One object a line: PATH (from a root) | tag=T, inactive, component type names, and Type.member=value
		/// (a value @PATH is that object, or its component of the member's type, @. the line's own; [..] or {..} is JSON, no spaces; on a slider event,
		/// @PATH>Method is an inspector hook: the new value goes to Method on that object; on a button's onClick or a list's
		/// OnSelectChanged, Method is called alone). {01..40} repeats the line with the
		/// number padded as written, {a,b} for each name listed; {Langs} repeats it for each file in Resources/Langs but COMMON.
		static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]> {
			{ "InitScene", new[] {
				"/Init Canvas/LanguageSelectorCanvas/HolderCanvas/{Langs} | Button",
				"/Init Canvas/ButtonsCanvas/OnlineButton | Button", "/Init Canvas/ButtonsCanvas/SoloButton | Button", "/Init Canvas/ButtonsCanvas/PassNPlayButton | Button", "/Init Canvas/ButtonsCanvas/RulesButton | Button",
				"/Init Canvas/BugReportPanel/YellowPanel/EmailInputField | InputField",
			} },
			{ "RulesScene", new[] {
				"/Init Canvas/DesktopView/HolderImage/Content_EN | inactive", "/Init Canvas/DesktopView/HolderImage/Content_EN/Text | Text TranslateText TranslateText.keyText=rules",
			} },
			{ "SoloScene", new[] {
				"/Solo Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/{default,DiceBlack,DiceBlue,DiceGreen,DicePink,DicePurple,DiceOrange,DiceRed,DiceYellow} | Image",
				"/Solo Canvas/MoneySlider | Slider Slider.minValue=500 Slider.maxValue=5000 Slider.onValueChanged=@/Scripts>MoneySliderChange", "/Solo Canvas/MoneySlider/Label | Text", "/Solo Canvas/MoneySlider/ValueText | Text",
				"/Solo Canvas/RobotsSlider | Slider Slider.maxValue=3 Slider.wholeNumbers=true Slider.onValueChanged=@/Scripts>RobotsSliderChange", "/Solo Canvas/RobotsSlider/Label | Text", "/Solo Canvas/RobotsSlider/ValueText | Text",
				"/Solo Canvas/{RentImprovedToggle,PreboughtImprovedToggle,FastToggle,SpeedDiceToggle,AuctionModeToggle,StrategyCardsToggle} | Slider ImprovedToggle ImprovedToggle.slider=@. ImprovedToggle.snapTime=0.1",
				"/Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"\",\"Value\":1000},{\"Name\":\"\",\"Value\":2000},{\"Name\":\"\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
				"/Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"$1000\",\"Value\":1000},{\"Name\":\"$2000\",\"Value\":2000},{\"Name\":\"$3000\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
			} },
			{ "PassToPlayScene", new[] {
				"/Solo Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/{default,DiceBlack,DiceBlue,DiceGreen,DicePink,DicePurple,DiceOrange,DiceRed,DiceYellow} | Image",
				"/Solo Canvas/MoneySlider | Slider Slider.minValue=500 Slider.maxValue=5000 Slider.onValueChanged=@/Scripts>MoneySliderChange", "/Solo Canvas/MoneySlider/Label | Text", "/Solo Canvas/MoneySlider/ValueText | Text",
				"/Solo Canvas/RobotsNumSlider | Slider Slider.maxValue=4 Slider.wholeNumbers=true Slider.onValueChanged=@/Scripts>NumRobotsSliderChange", "/Solo Canvas/RobotsNumSlider/Label | Text", "/Solo Canvas/RobotsNumSlider/ValueText | Text",
				"/Solo Canvas/{RentImprovedToggle,PreboughtImprovedToggle,SpeedDiceImprovedToggle,AuctionModeToggle,StrategyCardsToggle} | Slider ImprovedToggle ImprovedToggle.slider=@. ImprovedToggle.snapTime=0.1",
				"/Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"\",\"Value\":1000},{\"Name\":\"\",\"Value\":2000},{\"Name\":\"\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
				"/Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"$1000\",\"Value\":1000},{\"Name\":\"$2000\",\"Value\":2000},{\"Name\":\"$3000\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
			} },
			{ "BluetoothScene", new[] {
				"/UI Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/{default,DiceBlack,DiceBlue,DiceGreen,DicePink,DicePurple,DiceOrange,DiceRed,DiceYellow} | Image",
				"/UI Canvas/MoneySlider | Slider Slider.minValue=500 Slider.maxValue=5000 Slider.onValueChanged=@/Scripts>MoneySliderChange", "/UI Canvas/MoneySlider/Label | Text", "/UI Canvas/MoneySlider/ValueText | Text",
				"/UI Canvas/RobotsSlider | Slider Slider.maxValue=4 Slider.wholeNumbers=true Slider.onValueChanged=@/Scripts>NumRobotsSliderChange", "/UI Canvas/RobotsText | Text", "/UI Canvas/PlayersText | Text", "/UI Canvas/BoardButton | Button",
				"/UI Canvas/{RentImprovedToggle,PreboughtImprovedToggle,FastToggle,SpeedDiceToggle,AuctionModeToggle,StrategyCardsToggle} | Slider ImprovedToggle ImprovedToggle.slider=@. ImprovedToggle.snapTime=0.1",
				"/UI Canvas/CapitalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"\",\"Value\":1000},{\"Name\":\"\",\"Value\":2000},{\"Name\":\"\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/UI Canvas/CapitalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
				"/UI Canvas/WinRentalsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"Off\",\"Value\":0},{\"Name\":\"$1000\",\"Value\":1000},{\"Name\":\"$2000\",\"Value\":2000},{\"Name\":\"$3000\",\"Value\":3000}] ListViewIcons.SelectedIndex=0", "/UI Canvas/WinRentalsComboBox/ComboboxIconsBackground/ComboboxIcons | ComboboxIcons",
			} },
			{ "DesktopRoomsScene", new[] { "/UI Canvas/BoardsComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"All\",\"Value\":-1},{\"Name\":\"regular\",\"Value\":0},{\"Name\":\"HelloweenBoard\",\"Value\":1},{\"Name\":\"ChristmasBoard\",\"Value\":2},{\"Name\":\"MonopolyBoard\",\"Value\":3},{\"Name\":\"FancyBoard\",\"Value\":4},{\"Name\":\"MessyBoard\",\"Value\":5},{\"Name\":\"SpilledBoard\",\"Value\":6},{\"Name\":\"CrossBoard\",\"Value\":7}] ListViewIcons.OnSelectChanged=@/Scripts>Filter", "/UI Canvas/PlayersComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"All\",\"Value\":0},{\"Name\":\"2\",\"Value\":2},{\"Name\":\"3\",\"Value\":3},{\"Name\":\"4\",\"Value\":4},{\"Name\":\"5\",\"Value\":5},{\"Name\":\"6\",\"Value\":6}] ListViewIcons.OnSelectChanged=@/Scripts>Filter", "/UI Canvas/PasswordComboBox/ComboboxIconsBackground/ListViewIcons | ListViewIcons ListViewIcons.DataSource=[{\"Name\":\"All\",\"Value\":0},{\"Name\":\"No\",\"Value\":1},{\"Name\":\"Yes\",\"Value\":2}] ListViewIcons.OnSelectChanged=@/Scripts>Filter", "/UI Canvas/NoRoomsCanvas/MessageText | Text" } },
			{ "CastScene", new[] { "/UI Canvas/WatchPanel/YellowPanel/CodeInputField | InputField" } },
			{ "CreateRoomScene", new[] { "/UI Canvas/MoneySlider | Slider Slider.minValue=500 Slider.maxValue=5000 Slider.value=2000",
				"/UI Canvas/{RentImprovedToggle,PreboughtImprovedToggle,FastToggle,SpeedDiceToggle,AuctionModeToggle,StrategyCardsToggle} | Slider ImprovedToggle ImprovedToggle.slider=@. ImprovedToggle.snapTime=0.1" } },
			{ "ShowRoomsScene", new[] { "/UI Canvas/RentImprovedToggle | Slider ImprovedToggle ImprovedToggle.slider=@. ImprovedToggle.snapTime=0.1 Slider.onValueChanged=@/Scripts>Filter", "/UI Canvas/RentImprovedToggle/{LeftLabel,RightLabel} | Text", "/UI Canvas/NoRoomsCanvas/MessageText | Text" } },
			{ "RegisterScene", new[] { "/UI Canvas/TermsToggle | Toggle Toggle.isOn=false", "/UI Canvas/ConsentToggle | Toggle Toggle.isOn=false" } },
			{ "LoggedLobbyScene", new[] {
				"/UI Canvas/ProfileButton | Button Button.onClick=@/Scripts>onProfileClick",
				"/UI Canvas/RanksPanel/YellowPanel | Top100Mono Top100Mono.closeImage=@/UI Canvas/RanksPanel/YellowPanel/CloseImage",
				"/UI Canvas/RanksPanel/YellowPanel/Top100Button | ToggleButtonMono ToggleButtonMono.closeParentOnClick=false", "/UI Canvas/RanksPanel/YellowPanel/TopDailyButton | ToggleButtonMono ToggleButtonMono.closeParentOnClick=false",
				"/UI Canvas/RanksPanel/YellowPanel/TopWeeklyButton | ToggleButtonMono ToggleButtonMono.closeParentOnClick=false", "/UI Canvas/RanksPanel/YellowPanel/TopMonthlyButton | ToggleButtonMono ToggleButtonMono.closeParentOnClick=false",
				"/UI Canvas/CoinsPanel/YellowPanel | CoinsMenuMono", "/UI Canvas/CoinsPanel/YellowPanel/Content/ItemCanvas0/CodeInputField | InputField",
				"/UI Canvas/DicesImagePanel/DicesMenu/Content/HolderImage/{default,DiceBlack,DiceBlue,DiceGreen,DicePink,DicePurple,DiceOrange,DiceRed,DiceYellow} | Image",
			} },
			{ "MonopolyScene", new[] {
				"/Main Camera | tag=MainCamera Camera Oblalin3DCamera", "/2D Camera | tag=MainCamera Camera",
				"/2DCanvas/BugReportPanel/YellowPanel/EmailInputField | InputField",
				"/Board/Cells/Cell {01..40} | tag=Cell", "/Board/Boxes/Box {01..40} | tag=Box", "/Board/Houses/HCell {01..40} | tag=HCell",
				"/2DCanvas/ChatPanel/YellowPanel/InputField | InputField",
				"/2DCanvas/GreenBarImage | GreenBarMono",
				"/2DCanvas/AuctionPanel/Panel/BidSlider | Slider Slider.onValueChanged=@/Scripts>BidSliderChange",
				"/2DCanvas/TradePanel/Panel/LeftSlider | Slider Slider.onValueChanged=@/2DCanvas/TradePanel>LeftTradeSliderChange",
				"/2DCanvas/TradePanel/Panel/RightSlider | Slider Slider.onValueChanged=@/2DCanvas/TradePanel>RightTradeSliderChange",
				"/2DCanvas/WheelOfFortunePanel | inactive",
				"/2DCanvas/WheelOfFortunePanel/WheelOfFortune/SpinButton | Button",
				"/2DCanvas/WheelOfFortunePanel/WheelOfFortune/RotorImage | WheelOfFortuneRotor WheelOfFortuneRotor.spinButton=@/2DCanvas/WheelOfFortunePanel/WheelOfFortune/SpinButton",
			} },
			{ "Prefabs/BoardMenu", new[] {
				"BoardMenu/CloseImage | Image", "BoardMenu | BoardsMenuMono BoardsMenuMono.closeImage=@BoardMenu/CloseImage",
				"BoardMenu/TabsIcons | TabsIcons TabsIcons.TabObjects=[{\"TabObject\":\"@BoardMenu/TabsIcons/Tab1\"},{\"TabObject\":\"@BoardMenu/TabsIcons/Tab2\"}]",
			} },
			// The UIWidgets samples' scenes.
			{ "AccordionTest", new[] {
				"/TestAccordion/Toggle1 | Text Text.text=First", "/TestAccordion/Content1 | Text Text.text=FirstContent",
				"/TestAccordion/Toggle2 | Text Text.text=Second", "/TestAccordion/Content2 | Text Text.text=SecondContent",
				"/TestAccordion | Accordion Accordion.DataSource=[{\"ToggleObject\":\"@/TestAccordion/Toggle1\",\"ContentObject\":\"@/TestAccordion/Content1\",\"Open\":true},{\"ToggleObject\":\"@/TestAccordion/Toggle2\",\"ContentObject\":\"@/TestAccordion/Content2\"}]",
				"/Scripts | AccordionTest AccordionTest.TestAccordion=@/TestAccordion AccordionTest.ToggleGameObject=@/TestAccordion/Toggle2",
			} },
			{ "AutocompleteIconsHelper", new[] {
				"/Autocomplete | InputField AutocompleteIcons AutocompleteIcons.TargetListView=@/Autocomplete/TargetListView AutocompleteIcons.DataSource=[{\"Name\":\"Austria\",\"Value\":1},{\"Name\":\"Australia\",\"Value\":2},{\"Name\":\"China\",\"Value\":3}]",
				"/Scripts | AutocompleteIconsHelper AutocompleteIconsHelper.Autocomplete=@/Autocomplete AutocompleteIconsHelper.Input=@/Autocomplete",
			} },
			{ "ComboboxAutocompleteCopyData", new[] {
				"/Scripts | InputField Autocomplete Autocomplete.DataSource=[\"Austria\",\"China\",\"Japan\"]",
			} },
			{ "KeyValueAutocomplete", new[] {
				"/Scripts | InputField KeyValueAutocomplete KeyValueAutocomplete.DataSource=[{\"Key\":\"AT\",\"Value\":\"Austria\"},{\"Key\":\"CN\",\"Value\":\"China\"},{\"Key\":\"JP\",\"Value\":\"Japan\"}]",
				"/Scripts/DisplayListView/DefaultItem/Text | Text", "/Scripts/DisplayListView/DefaultItem | inactive KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/DisplayListView/DefaultItem/Text",
			} },
			{ "KeyValueCombobox", new[] {
				"/Scripts/KeyValueListView/DefaultItem/Text | Text", "/Scripts/KeyValueListView/DefaultItem | inactive KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/KeyValueListView/DefaultItem/Text",
				"/Scripts/KeyValueListView | KeyValueListViewDataSource",
				"/Scripts/Current/Text | Text", "/Scripts/Current | KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/Current/Text",
			} },
			{ "KeyValueListView", new[] {
				"/Scripts/DefaultItem/Text | Text", "/Scripts/DefaultItem | inactive KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/DefaultItem/Text",
				"/Scripts | KeyValueListView KeyValueListViewDataSource",
			} },
			{ "KeyValueListViewDataSource", new[] {
				"/Scripts/DefaultItem/Text | Text", "/Scripts/DefaultItem | inactive KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/DefaultItem/Text",
			} },
			{ "KeyValueListViewItem", new[] {
				"/Scripts/Text | Text", "/Scripts | inactive KeyValueListViewItem KeyValueListViewItem.Text=@/Scripts/Text",
				"/List | KeyValueListView KeyValueListViewDataSource KeyValueListView.DefaultItem=@/Scripts",
			} },
			{ "TestColorPicker", new[] {
				"/Image | Image", "/Scripts | TestColorPicker TestColorPicker.ColorPicker=@/ColorPicker TestColorPicker.Image=@/Image",
			} },
		};

		static GameObject prefab;

		/// A scene's objects, or a prefab's (key "Prefabs/Name", paths from the prefab's root "Name/...").
		internal static void Make(string key, GameObject prefabRoot = null)
		{
			string[] lines;
			if (!scenes.TryGetValue(key, out lines)) return;
			prefab = prefabRoot;
			try { foreach (string line in lines.SelectMany(Expand)) MakeLine(line); }
			finally { prefab = null; }
		}

		static GameObject PathObject(string path)
		{
			if (prefab == null) return Engine.MakePath(path);
			string rest = path.Trim('/').Substring(prefab.name.Length).TrimStart('/');
			return rest.Length == 0 ? prefab : prefab.transform.Find(rest).gameObject;
		}

		static IEnumerable<string> Expand(string line)
		{
			int a = line.IndexOf('{'), b = line.IndexOf('}');
			if (a < 0 || a > line.IndexOf('|')) { yield return line; yield break; }
			string inner = line.Substring(a + 1, b - a - 1);
			IEnumerable<string> items;
			if (inner == "Langs")
			{
				string dir = Path.Combine(Resources.Folder, "Langs");
				items = Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Where(n => n != "COMMON").OrderBy(n => n) : new string[0];
			}
			else if (inner.Contains(','))
				items = inner.Split(',');
			else
			{
				string[] r = inner.Split(new[] { ".." }, StringSplitOptions.None);
				int from = int.Parse(r[0]), to = int.Parse(r[1]);
				items = Enumerable.Range(from, to - from + 1).Select(i => i.ToString().PadLeft(r[0].Length, '0'));
			}
			foreach (string item in items)
				foreach (string l in Expand(line.Substring(0, a) + item + line.Substring(b + 1))) yield return l;
		}

		static void MakeLine(string line)
		{
			string[] parts = line.Split('|');
			GameObject go = PathObject(parts[0].Trim());
			// A word with a '/' and no '=' goes on the @PATH value before it (a path may hold spaces).
			foreach (string w in Regex.Split(parts[1].Trim(), " (?![^ =]*/[^ =]*( |$))"))
			{
				if (w == "inactive") go.SetActive(false);
				else if (w.StartsWith("tag=")) go.tag = w.Substring(4);
				else if (w.Contains("=")) Set(go, w);
				else { Type t = ComponentType(w); if (t != null) go.GetComponent(t); }
			}
		}


		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// A component class by full or simple name, from the program's assemblies.
		internal static Type ComponentType(string name)
		{
			Type found;
			lock (types)
				if (!types.TryGetValue(name, out found))
					types[name] = found = AppDomain.CurrentDomain.GetAssemblies()
						.Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("xunit"))
						.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
						.FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
			return found;
		}

		static void Set(GameObject go, string assignment)
		{
			int dot = assignment.IndexOf('.'), eq = assignment.IndexOf('=');
			Type type = ComponentType(assignment.Substring(0, dot));
			if (type == null) return;
			Component c = go.GetComponent(type);
			string member = assignment.Substring(dot + 1, eq - dot - 1), text = assignment.Substring(eq + 1);
			FieldInfo f = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			PropertyInfo p = f == null ? type.GetProperty(member) : null;
			if (text.StartsWith("@") && text.Contains(">"))
			{
				string[] hook = text.Substring(1).Split('>');
				GameObject receiver = PathObject(hook[0]);
				object e = f != null ? f.GetValue(c) : null;
				if (e is Slider.SliderEvent) ((Slider.SliderEvent)e).AddListener(v => receiver.SendMessage(hook[1], v));
				else if (e is UnityEvent) ((UnityEvent)e).AddListener(() => receiver.SendMessage(hook[1]));
				else type.GetEvent(member).AddEventHandler(c, (Action)(() => receiver.SendMessage(hook[1])));
				return;
			}
			Type mt = f != null ? f.FieldType : p.PropertyType;
			object value;
			if (text.StartsWith("@"))
			{
				GameObject target = text == "@." ? go : PathObject(text.Substring(1));
				value = mt == typeof(GameObject) ? (object)target : target.GetComponent(mt);
			}
			else if (text.StartsWith("[") || text.StartsWith("{")) value = FromJson(text, mt, f != null ? f.GetValue(c) : p.GetValue(c));
			else value = Convert.ChangeType(text, mt, CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
		}

		/// Inspector lists and objects; a string "@PATH" where an object goes is that object. A list type is filled by Add.
		static object FromJson(string text, Type type, object current)
		{
			JsonSerializer ser = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ObjectPath() } });
			JToken tok = JToken.Parse(text);
			MethodInfo add = type.GetMethod("Add");
			if (tok is JArray && !type.IsArray && add != null && add.GetParameters().Length == 1)
			{
				object list = current ?? Activator.CreateInstance(type);
				foreach (JToken item in tok) add.Invoke(list, new[] { item.ToObject(add.GetParameters()[0].ParameterType, ser) });
				return list;
			}
			return tok.ToObject(type, ser);
		}

		class ObjectPath : JsonConverter
		{
			public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
			{
				GameObject go = PathObject(((string)reader.Value).Substring(1));
				return t == typeof(GameObject) ? (object)go : go.GetComponent(t);
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}
	}
}
