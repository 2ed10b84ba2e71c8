/*
 * Attaches a Table value to a GameObject through a public property.
 */
using FireSocket.Packets.Incoming;
using UnityEngine;

public class TableMono : MonoBehaviour
{
	public Table table { get; set; }
}
