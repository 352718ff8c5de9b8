/*
 * Opens a bundled PDF from the PDF folder under Application.dataPath, chosen by an integer PDFType
 * value; integers other than 0 and 1 open nothing.
 */
using UnityEngine;

public class PDFManager : MonoBehaviour
{
    public enum PDFType{
        Dreiecke = 0,
        LineareFunktionen = 1
    }
    public static string PDFFolderPath()
    {
        return Application.dataPath + "/PDF";
    }

    public void showPDF(int pdfTypeInt)
    {
        if (pdfTypeInt == (int)PDFType.Dreiecke) Application.OpenURL(PDFFolderPath() + "/DreieckPDF.pdf");
        if (pdfTypeInt == (int)PDFType.LineareFunktionen) Application.OpenURL(PDFFolderPath() + "/LineareFunktionen.pdf");
    }
}
