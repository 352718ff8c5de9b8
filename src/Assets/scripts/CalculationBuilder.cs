/*
 * Lays out calculation inputs in a grid under one parent. SetUpScreen destroys the parent's
 * children, sets the title and resets the cell counter. After that, each InstantiateInput or
 * InstantiateGameobject call clones a prefab into the next cell, filling row by row, `columns`
 * cells wide. InstantiateInput also fills the clone's first child label with text picked by
 * LanguageManager and sets its starting value.
 */
using UnityEngine;
using TMPro;

public class CalculationBuilder
{
    public string screenTitle = string.Empty;
    public Vector2 spacing = new Vector2(150, 75);
    public int columns = 1;

    private TMP_InputField prefab;
    private Transform group;
    private TextMeshProUGUI title;
    private CalculationManager manager;
    private int cell = 0;

    public CalculationBuilder(TMP_InputField prefab, Transform group, TextMeshProUGUI title, CalculationManager manager)
    {
        this.prefab = prefab;
        this.group = group;
        this.title = title;
        this.manager = manager;
    }

    public void SetUpScreen()
    {
        for (int i = group.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(group.GetChild(i).gameObject);
        }
        title.text = screenTitle;
        cell = 0;
    }

    public TMP_InputField InstantiateInput(string german, string english, float size, string defaultValue = "")
    {
        TMP_InputField input = InstantiateGameobject(prefab.gameObject).GetComponent<TMP_InputField>();
        TextMeshProUGUI label = input.GetComponentInChildren<TextMeshProUGUI>();
        label.text = LanguageManager.SetText(german, english);
        label.fontSize = size;
        input.text = defaultValue;
        return input;
    }

    public GameObject InstantiateGameobject(GameObject original)
    {
        GameObject newObject = Object.Instantiate(original, group);
        // The cell index becomes a grid position: column = cell % columns, row = cell / columns,
        // and rows go downward. With columns 2 and spacing (150, 75), cell 3 lands at (150, -75).
        // columns must be at least 1.
        newObject.transform.localPosition = new Vector3(cell % columns * spacing.x, -(cell / columns) * spacing.y, 0);
        cell++;
        return newObject;
    }
}
