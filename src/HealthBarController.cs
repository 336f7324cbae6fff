/*
 * Spreads a 0 to 1 health fraction across an array of heart images, filling whole hearts first and
 * then one partial heart.
 */
using UnityEngine.UI;
using UnityEngine;

public class HealthBarController : MonoBehaviour
{
    public Image[] hearths;

    [SerializeField]
    [Tooltip("How much the sprite should be filled")]
    [Range(0f, 1f)]
    private float _fillAmount;

    public float fillAmount
    {
        get
        {
            return _fillAmount;
        }
        set
        {
            _fillAmount = value;
            updateHealthBar();
        }
    }

    public void Start()
    {
    }
    void updateHealthBar()
    {
        // For example, 0.5 over 3 hearts gives 1.5, so heart 0 is full, heart 1 is half and heart
        // 2 is empty. At 1.0 every index is below 3, so all hearts are full.
        float hearthToFill = _fillAmount * hearths.Length;
        int index = 0;
        foreach (Image hearth in hearths)
        {
            int integerHearth = (int)Mathf.Floor(hearthToFill);
            float rest = hearthToFill - integerHearth;
            if (index < integerHearth)
            {
                hearth.fillAmount = 1;
            }
            else if (index == integerHearth)
            {
                hearth.fillAmount = rest;
            }
            else
            {
                hearth.fillAmount = 0;
            }
            index++;
        }
    }
}
