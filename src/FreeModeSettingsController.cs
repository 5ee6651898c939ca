/*
 * Settings panel for free-ride traffic density and speed. Awake loads the stored values into local
 * fields and both sliders. Slider callbacks change only the locals, and hide writes them back to
 * DataController and passes them to GameController.freeModeSettingsCompleted, which restores time
 * scale and starts or restarts the run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FreeModeSettingsController : MonoBehaviour {

    public GameObject container;
    public Slider densitySlider;
    public Slider speedSlider;
    static FreeModeSettingsController _instance;
    float density;
    float speed;

    void Awake()
    {
        density = DataController.instance.freeModeDensity;
        speed = DataController.instance.freeModeSpeed;
        // normalizedValue works in 0–1, so the stored values are treated as fractions of each
        // slider's range.
        densitySlider.normalizedValue = DataController.instance.freeModeDensity;
        speedSlider.normalizedValue = DataController.instance.freeModeSpeed;
    }

    public void buttonCloseClicked()
    {
        hide();
    }

    public void densityChanged(float newValue)
    {
        density = newValue;
    }

    public static void display()
    {
        instance.StartCoroutine(instance.displayDelayed());
    }

    public IEnumerator displayDelayed()
    {
        yield return new WaitForEndOfFrame();
        instance.container.SetActive(true);
    }

    public void hide()
    {
        DataController.instance.freeModeSpeed = speed;
        DataController.instance.freeModeDensity = density;
        container.SetActive(false);
        // Every close, the close button included, resumes play with the current slider values.
        GameController.instance.freeModeSettingsCompleted(speed, density);
    }

    public void speedChanged(float newValue)
    {
        speed = newValue;
    }

    public static FreeModeSettingsController instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<FreeModeSettingsController>(); ;
            return _instance;
        }
    }
}
