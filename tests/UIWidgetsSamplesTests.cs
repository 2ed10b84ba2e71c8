/*
 * Loads each UIWidgets sample scene through the Harness and drives it with the player's text
 * commands, which address objects by hierarchy path. Results are read from the Show() dump, whose
 * lines have the form "path: text" or "path [input]: text", and sometimes straight from the
 * components. Each sample keeps its script on the root object /Scripts, and Scripts<T> fetches the
 * first component of a given type there. Each test loads its own scene, so no state is carried
 * from one test to the next.
 */
using System.Linq;
using UIWidgets;
using UIWidgetsSamples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// The ten UIWidgets samples, each on its scene, driven by the player's commands.
public class UIWidgetsSamplesTests
{
	static T Scripts<T>()
	{
		// A leading slash makes Find look only among root objects. Indexing [0] throws if /Scripts
		// has no component of type T.
		return GameObject.Find("/Scripts").GetComponents<T>()[0];
	}

	[Fact]
	public void AccordionTestOpensTheItemOfItsToggleAndTogglesIt()
	{
		Harness.Start("AccordionTest");
		Player.Command("send /Scripts Test");
		string shown = Show();
		Assert.Contains("/TestAccordion/Content2: SecondContent", shown);
		// Only the second item's content is open after Test; the first stays hidden.
		Assert.DoesNotContain("Content1", shown);
		Player.Command("send /Scripts SimpleToggle");
		// SimpleToggle closes the open item, so its content leaves the dump.
		Assert.DoesNotContain("Content2", Show());
	}

	[Fact]
	public void AutocompleteIconsHelperKeepsThePickedItemUntilTheTextIsEdited()
	{
		Harness.Start("AutocompleteIconsHelper");
		Player.Command("type /Autocomplete Aus");
		Assert.Contains("/Autocomplete/DisplayListView/Item1: Australia", Show());
		Player.Command("click /Autocomplete/DisplayListView/Item1");
		var helper = Scripts<AutocompleteIconsHelper>();
		// Picking Australia sets the helper's Item to the entry whose Value is 2, and the match
		// list is then emptied.
		Assert.Equal(2, helper.Item.Value);
		Assert.Equal(0, helper.Autocomplete.TargetListView.DataSource.Count);
		Assert.Contains("/Autocomplete [input]: Australia", Show());
		Player.Command("type /Autocomplete Chin");
		// Typing new text drops the picked item.
		Assert.Null(helper.Item);
		helper.Item = helper.Autocomplete.DataSource[2];  // an item set by a script shows in the input, over none or another
		Assert.Contains("/Autocomplete [input]: China", Show());
		helper.Item = helper.Autocomplete.DataSource[0];
		Assert.Contains("/Autocomplete [input]: Austria", Show());
	}

	[Fact]
	public void ComboboxAutocompleteCopyDataGivesTheComboboxTheWordsOnce()
	{
		Harness.Start("ComboboxAutocompleteCopyData");
		Player.Command("click /Scripts");
		Assert.Contains("/Scripts/ListView/Item2: Japan", Show());
		Player.Command("click /Scripts/ListView/Item1");
		Assert.Contains("/Scripts [input]: China", Show());
		// Once it has copied its words, the copy-data component is gone from /Scripts, so the copy
		// can only happen once.
		Assert.Empty(GameObject.Find("/Scripts").GetComponents<ComboboxAutocompleteCopyData>());
	}

	[Fact]
	public void ComboboxDisableDefaultInputAddsNoTypedItemButKeepsTheInput()
	{
		Harness.Start("ComboboxDisableDefaultInput");
		Player.Command("type /Scripts Berlin");
		// With the default input turned off, typed text adds nothing to the list, yet the input
		// field stays interactable.
		Assert.Equal(0, Scripts<Combobox>().ListView.DataSource.Count);
		Assert.True(Scripts<InputField>().interactable);
	}

	[Fact]
	public void KeyValueAutocompleteMatchesKeyAndValueWithCaseAsSet()
	{
		Harness.Start("KeyValueAutocomplete");
		Player.Command("type /Scripts stri");
		// "stri" matches the inside of "Austria", and the default match ignores case.
		Assert.Contains("/Scripts/DisplayListView/Item0/Text: Austria", Show());
		Player.Command("type /Scripts jp;");
		Player.Command("click /Scripts/DisplayListView/Item0");
		// The input takes the key;value form, so "jp;" finds the Japan pair and picking it writes
		// "JP;Japan".
		Assert.Contains("/Scripts [input]: JP;Japan", Show());
		Scripts<KeyValueAutocomplete>().CaseSensitive = true;
		// With CaseSensitive on, lower-case "at;a" matches nothing and no list shows, while "AT;A"
		// matches Austria.
		Player.Command("type /Scripts at;a");
		Assert.DoesNotContain("DisplayListView", Show());
		Player.Command("type /Scripts AT;A");
		Assert.Contains("/Scripts/DisplayListView/Item0/Text: Austria", Show());
	}

	[Fact]
	public void KeyValueComboboxShowsThePickedPair()
	{
		Harness.Start("KeyValueCombobox");
		Player.Command("click /Scripts");
		// The list opens with six rows, Item0 to Item5.
		Assert.Contains("/Scripts/KeyValueListView/Item5/Text: Finland", Show());
		Player.Command("click /Scripts/KeyValueListView/Item3");
		string shown = Show();
		Assert.Contains("/Scripts/Current/Text: Japan", shown);
		// Picking Item3 shows Japan as the current value and closes the list, so Item5 no longer
		// appears.
		Assert.DoesNotContain("Item5", shown);
	}

	[Fact]
	public void KeyValueListViewSelectsTheClickedPairAndMarksItsRow()
	{
		Harness.Start("KeyValueListView");
		Player.Command("click /Scripts/Item2");
		// Clicking Item2 selects the pair with key KR. The selected row's text turns white while
		// the others stay black.
		Assert.Equal("KR", Scripts<KeyValueListView>().SelectedItem.Key);
		Assert.Equal(Color.white, GameObject.Find("/Scripts/Item2/Text").GetComponent<Text>().color);
		Assert.Equal(Color.black, GameObject.Find("/Scripts/Item1/Text").GetComponent<Text>().color);
	}

	[Fact]
	public void KeyValueListViewDataSourceListsTheSixCountriesInOrder()
	{
		Harness.Start("KeyValueListViewDataSource");
		string shown = Show();
		// The rows must appear in this order. The "\n" forces a whole-text match, and the missing
		// Item6 means there are exactly six rows.
		string[] names = { "Austria", "China", "Korea", "Japan", "Germany", "Finland" };
		for (int i = 0; i < names.Length; i++)
			Assert.Contains("/Scripts/Item" + i + "/Text: " + names[i] + "\n", shown);
		Assert.DoesNotContain("Item6", shown);
	}

	[Fact]
	public void KeyValueListViewItemShowsTheValueNotTheKey()
	{
		Harness.Start("KeyValueListViewItem");
		string shown = Show();
		Assert.Contains("/List/Item1/Text: China\n", shown);
		// The row shows values only, so the key CN appears nowhere in the dump.
		Assert.DoesNotContain("CN", shown);
	}

	[Fact]
	public void TestColorPickerCopiesThePresetColourToTheImage()
	{
		Harness.Start("TestColorPicker");
		Player.Command("send /Scripts SetColor2");
		Player.Command("send /Scripts UpdateColor");
		// UpdateColor copies the preset set by SetColor2 to the image. The channels are compared
		// as 0 to 1 floats, so 106 becomes 106/255.
		Assert.Equal(new Color(106f / 255f, 213f / 255f, 35f / 255f), GameObject.Find("/Image").GetComponent<Image>().color);
		Player.Command("send /Scripts SetColorAlpha");
		Player.Command("send /Scripts UpdateColor");
		// The alpha is compared to 3 decimal places, because 128/255 is about 0.502 and the float
		// may differ slightly.
		Assert.Equal(128f / 255f, GameObject.Find("/Image").GetComponent<Image>().color.a, 3);
	}

	[Fact]
	public void SoloSceneCombosShowTheirTranslatedFirstItemAndThePickedTarget()
	{
		Harness.Start("SoloScene");
		const string capitals = "/Solo Canvas/CapitalsComboBox/ComboboxIconsBackground/";
		Assert.Contains("/Solo Canvas/WinRentalsComboBox/ComboboxIconsBackground/ComboboxIcons/Current: OFF", Show());
		Player.Command("click " + capitals + "ComboboxIcons");
		// The text of Item2 is read before picking, so the check does not depend on the
		// translation. The current value must then equal the text after ": ".
		string row = Show().Split('\n').First(l => l.StartsWith(capitals + "ListViewIcons/Item2: "));
		Player.Command("click " + capitals + "ListViewIcons/Item2");
		string shown = Show();
		Assert.Contains(capitals + "ComboboxIcons/Current: " + row.Substring(row.IndexOf(": ") + 2), shown);
		Assert.DoesNotContain("ListViewIcons/Item", shown);
	}
}
