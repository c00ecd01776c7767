/*
 * Level banner shown by enabling its Canvas; Display prefixes the given wave text, so "3" shows
 * "Level 3".
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveStartUi : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas = null;
    [SerializeField]
    private Text text = null;

	private void Awake()
    {
        Hide();
	}

    public void Display(string wave)
    {
        canvas.enabled = true;
        text.text = "Level " + wave;
    }

    public void Hide()
    {
        canvas.enabled = false;
    }
}
