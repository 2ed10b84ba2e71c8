namespace UIWidgetsSamples
{
	using UIWidgets;
	using UnityEngine;

	/// <summary>
	/// Accordion test.
	/// </summary>
	public class AccordionTest : MonoBehaviour
	{
		/// <summary>
		/// The test accordion.
		/// </summary>
		[SerializeField]
		protected Accordion TestAccordion;

		/// <summary>
		/// The toggle game object.
		/// </summary>
		[SerializeField]
		protected GameObject ToggleGameObject;

		/// <summary>
		/// Test method.
		/// </summary>
		public void Test()
		{
			// Opens the accordion item whose toggle object is ToggleGameObject.
			var item = TestAccordion.DataSource.Find(x => x.ToggleObject == ToggleGameObject);
			TestAccordion.Open(item);
		}

		/// <summary>
		/// Test method editor.
		/// </summary>
		public void SimpleToggle()
		{
			// Invokes the item's click event, toggling it as a user click would.
			var component = ToggleGameObject.GetComponent<AccordionItemComponent>();
			component.OnClick.Invoke();
		}
	}
}
