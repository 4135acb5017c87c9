/*
 * Writes the same text into six TextMesh children that are assigned in the inspector, either a
 * distance such as "500 m" or the word "Record". The array of children is built in Awake, so
 * SetNumber and SetRecord depend on Awake having run first.
 */
using UnityEngine;

public class MeterMarker : MonoBehaviour
{
    public GameObject meterMarkerText1;
    public GameObject meterMarkerText2;
    public GameObject meterMarkerText3;
    public GameObject meterMarkerText4;
    public GameObject meterMarkerText5;
    public GameObject meterMarkerText6;

    private GameObject[] texts;

    private void Awake()
    {
        texts = new GameObject[] { meterMarkerText1, meterMarkerText2, meterMarkerText3, meterMarkerText4, meterMarkerText5, meterMarkerText6 };
    }

    public void SetNumber(int number)
    {
        foreach (GameObject go in texts)
        {
            TextMesh textMesh = go.GetComponent<TextMesh>();
            textMesh.text = number.ToString() + " m";
        }
    }

    public void SetRecord()
    {
        foreach (GameObject go in texts)
        {
            TextMesh textMesh = go.GetComponent<TextMesh>();
            textMesh.text = "Record";
        }
    }
}
