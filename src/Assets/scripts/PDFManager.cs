using UnityEngine;

public class PDFManager : MonoBehaviour
{
    public enum PDFType{
        Dreiecke = 0,
        LineareFunktionen = 1
    }
    [HideInInspector]
    public static string PDFFolderPath()
    {
        return Application.dataPath + "/PDF";
    }

    public void showPDF(int pdfTypeInt)
    {
        if (pdfTypeInt == 0) Application.OpenURL(PDFFolderPath() + "/DreieckPDF.pdf");
        if (pdfTypeInt == 1) Application.OpenURL(PDFFolderPath() + "/LineareFunktionen.pdf");
    }
}
