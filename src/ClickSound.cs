/*
 * Adds a listener to the sibling Button that plays the named clip through AudioManager on each
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ClickSound : MonoBehaviour
{
	[SerializeField]
	private string clickSoundName = "Click";

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(delegate
		{
			AudioManager.PlaySound(clickSoundName);
		});
	}
}
