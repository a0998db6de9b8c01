// Stand-in for NGUI's slider (an Asset Store package, served by no registry): only the value that the scripts set.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public	float	sliderValue;
}
