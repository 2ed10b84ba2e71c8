using UnityEngine;
using UnityEngine.Events;
using Elnovex;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Holds per-box mortgaged and disabled flags and has no behaviour of its own.
/// </summary>
public class BoxMono : MonoBehaviour
{
    public bool mortgaged = false;
    public bool disabled = false;
    // Use this for initialization
    void Start () {

	}

    // Update is called once per frame
    void Update () {

    }
}
