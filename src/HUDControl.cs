using UnityEngine;

/// <summary>
/// Shows a text in a colour on the GUIText of its object: the NPC's damage numbers.
/// </summary>
public class HUDControl : MonoBehaviour
{
	public	void	DisplayHUD(string text, Color color)
	{
		var	label	=	GetComponent<GUIText>();
		label.text	=	text;
		label.color	=	color;
	}
}
