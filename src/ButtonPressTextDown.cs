/*
 * Shrinks a button's label, and its second Image if it has one, while the pointer is held on it,
 * then restores the saved scales on release. It also greys the label whenever the button is not
 * interactable. Start hooks a PointerDown and a PointerUp entry onto the button's EventTrigger.
 * down saves the current scales and sets shrunk, and up restores them only when shrunk is set.
 * Update polls interactable each frame and uses two pending flags so the colour is written once
 * per change rather than every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonPressTextDown : MonoBehaviour
{
    Vector3 defaultIconScale;
    Vector3 defaultTextScale;
    Button btn = null;
    Color defaultColor;
	/// <summary>
	/// The ratios are applied by subtracting (1 - ratio) from x and y, not by multiplying, so with
	/// .88 a scale of 1 becomes 0.88 but a scale of 2 becomes 1.88. z is unchanged.
	/// </summary>
	public float textScaleRatio = .88f;
	public float imageScaleRatio = .88f;

	/// <summary>
	/// Both flags start true, so the first Update writes whichever colour matches the current
	/// interactable state.
	/// </summary>
	bool pendingLabelShade = true;
	bool pendingLabelRestore = true;
	/// <summary>
	/// Lets up skip restoring when down returned early on a disabled button, since the saved scales
	/// would then be stale or unset.
	/// </summary>
	bool shrunk;

    // Use this for initialization
    void Start()
    {
		addButtonEvent(GetComponent<Button> ());
    }

    void addButtonEvent(Button btn)
    {
        this.btn = btn;
        // Captured once, before Update can grey the label, so it is the colour that gets restored.
        defaultColor = btn.GetComponentInChildren<Text>().color;
        EventTrigger trigger = btn.GetComponent<EventTrigger>();
        EventTrigger.Entry entry_down = new EventTrigger.Entry();
        //PointerDown
        entry_down.eventID = EventTriggerType.PointerDown;
        entry_down.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback_down = new UnityEngine.Events.UnityAction<BaseEventData>((BaseEventData e) => { down(btn); });
        entry_down.callback.AddListener(callback_down);

        EventTrigger.Entry entry_Up = new EventTrigger.Entry();
        //PointerUp
        entry_Up.eventID = EventTriggerType.PointerUp;
        entry_Up.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback_Up = new UnityEngine.Events.UnityAction<BaseEventData>((BaseEventData e) => { up(btn); });
        entry_Up.callback.AddListener(callback_Up);

        // Without an EventTrigger the entries built above are dropped, and pressing the button has
        // no scale effect.
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Button component");
            return;
        }
        trigger.triggers.Add(entry_down);
        trigger.triggers.Add(entry_Up);

    }

    void down(Button btn)
    {
		if( btn.interactable == false )
			return;
	    
	    Text txt = btn.GetComponentsInChildren<Text>()[0];
        defaultTextScale = txt.transform.localScale;
        txt.transform.localScale -= new Vector3(1 - textScaleRatio, 1 - textScaleRatio);
		shrunk = true;
		// GetComponentsInChildren includes the button's own Image, which normally sits at index 0,
		// so index 1 is the first child Image.
		if (btn .GetComponentsInChildren<Image>().Length>1) 
		{
			Image icon = btn.GetComponentsInChildren<Image>()[1];
			if (icon != null) 
			{
				defaultIconScale = icon.transform.localScale;
				icon.transform.localScale -= new Vector3( 1-imageScaleRatio , 1-imageScaleRatio  );
			}
		}
    }
    void up(Button btn)
    {
		if( !shrunk )
			return;
		shrunk = false;
		
		Text txt = btn.GetComponentsInChildren<Text>()[0];
        txt.transform.localScale = defaultTextScale;
		if (btn .GetComponentsInChildren<Image>().Length>1) 
		{
			Image icon = btn.GetComponentsInChildren<Image>()[1];
			if (icon != null) 
			{
				icon.transform.localScale = defaultIconScale;
			}
		}
    }

    void Update()
    {
        if (btn != null)
        {
            // The else-if means one transition at most is handled per frame.
            if (!btn.interactable && pendingLabelShade)
            {
                btn.GetComponentInChildren<Text>().color = Color.gray;
                pendingLabelShade = false;
                pendingLabelRestore = true;
            }
            else if (btn.interactable && pendingLabelRestore)
            {
                btn.GetComponentInChildren<Text>().color = defaultColor;
                pendingLabelShade = true;
                pendingLabelRestore = false;
            }
        }
    }
}
