/*
 * Shows each of GameManager's five static stats as a fill bar, mapping -100 to 100 onto
 * Image.fillAmount 0 to 1 every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconManager : MonoBehaviour
{

    public Image wealthEmpty;
    public Image populationEmpty;
    public Image happinessEmpty;
    public Image enviormentEmpty;
    public Image influenceEmpty;
    public Image wealthFull;
    public Image populationFull;
    public Image happinessFull;
    public Image enviormentFull;
    public Image influenceFull;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // For example, wealth -40 gives (−40 + 100) / 200 = 0.3. Stats never exceed 100 because
        // ApplyOption clamps them, and Unity clamps fillAmount to the range 0 to 1.
        wealthFull.fillAmount = (GameManager.wealth + 100) / 200;
        happinessFull.fillAmount = (GameManager.happiness + 100) / 200;
        enviormentFull.fillAmount = (GameManager.environment + 100)/200;
        populationFull.fillAmount = (GameManager.population + 100)/200;
        influenceFull.fillAmount = (GameManager.influence + 100)/200;
    }
}
