using UnityEngine;
using UnityEngine.UI;

public class ChangeText : MonoBehaviour
{
    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void changeText(string str)
    {
        text.text = str;
    }

    public void addValue(int add)
    {
        text.text = (int.Parse(text.text) + add).ToString();
    }
}
