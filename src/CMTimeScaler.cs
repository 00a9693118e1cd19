/*
 * Turns a slider position into a signed speed factor and shows the game clock, date and that
 * factor in a label on every GameTime tick while the component is alive. UpdateText computes and
 * stores scale, and UpdateTime only copies the stored value into Time.timeScale, so UpdateText
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMTimeScaler : MonoBehaviour
{
    [SerializeField]Slider m_Slider;
    [SerializeField]Text m_Text;
    [SerializeField]float scale;
    private void Start()
    {
        GameTime.tick += UpdateText;
    }
    private void OnDestroy()
    {
        GameTime.tick -= UpdateText;
    }

    public void UpdateText()
    {
        scale  = (int)m_Slider.value - (int)m_Slider.maxValue / 2;
        // Zero becomes 1, so the middle slider position means normal speed and the later division
        // never sees zero.
        if (scale == 0)
        {
            scale = 1;
        }
        if (scale < 0)
        {
            m_Text.text = GameTime.StringTime() + " " + GameTime.StringDate() + "\n" + "Замедленно в " + (scale * -1).ToString() + " раз" + GetEndLess((int)scale * -1);
            // With max 10 and value 3, scale is 3 - 5 = -2; the label shows 2, then scale becomes
            // (1 / -2) * -1 = 0.5.
            scale = (1 / scale) * -1;
            return;
        }
        m_Text.text = GameTime.StringTime() + " " + GameTime.StringDate() + "\n" + "Усторенно в " + scale.ToString() + " раз" + GetEndLess((int)scale);
    }
    string GetEndLess(int scale)
    {
        switch(scale)
        {
            case 1: return "";
            case 2: return "а";
            case 3: return "а";
            case 4: return "а";
            default: return "";
        }
    }

    public void UpdateTime()
    {
        Time.timeScale = scale;
    }
}
