/*
 * Shows one ranking entry's name, country flag and score. A null entry leaves the current texts
 * and flag unchanged.
 */
using socketplugin;
using UnityEngine;
using UnityEngine.UI;

public class TopYesterdayItemController : MonoBehaviour
{
    public Text recorderName;
    public Image flag;
    public Text score;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setValue(Ranking rank)
    {
        if(rank == null) return;
        recorderName.text = rank.name;
        flag.sprite = CountryList.getCountryByCode(rank.countrycode).getFlag();
        score.text = rank.score.ToString();
    }
}
