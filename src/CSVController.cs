/*
 * Loads a CSV table and turns each data row into a dictionary keyed by the column names in the
 * header row. A .csv under Application.dataPath is preferred and counted in foundFileCount.
 * Otherwise a TextAsset under Resources/Files is used, and if that is missing too the method
 * returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CSVController : Singleton<CSVController> {

  public int foundFileCount = 0;
  public string dataPath;

  public Dictionary<string, string>[] ReadCSVFile(string file) {
    dataPath = Application.dataPath;
    string rawFile = "";
    string fileName = dataPath + "/" + file + ".csv";
    if (File.Exists(fileName)) {
      rawFile = File.ReadAllText(fileName);
      foundFileCount++;
    } else {

      TextAsset fileObj = Resources.Load<TextAsset>("Files/" + file);
      if (fileObj == null) {
        Debug.LogError(base.name + ": Failed to load file: " + file);
        return null;
      }
      rawFile = fileObj.text;
    }

    // Split based on new line
    string[] lines = rawFile.Split("\n" [0]);

    // Split based on ','
    string[] headings = lines[0].Trim().Split(',');

    Dictionary<string, string>[] dataArray = new Dictionary<string, string>[lines.Length - 1];

    for (int i = 1; i < lines.Length; i++) {
      // Find data that is surrounded by " "
      string newData = string.Empty;
      bool skipComma = false;
      char c;
      string str = lines[i];
      // Commas inside double quotes are kept, while other commas become '|', which is then the
      // split character. So a,"b,c" becomes a and b,c once the quotes are stripped.
      for (int j = 0; j < str.Length; j++) {
        c = str[j];
        if (c == '"') {
          skipComma = !skipComma;
        }
        if (c == ',' && !skipComma) {
          newData += "|";
        } else {
          newData += c.ToString();
        }
      }

      // Split based on '|'
      string[] data = newData.Trim().Split("|" [0]);

      Dictionary<string, string> newObj = new Dictionary<string, string>();

      // Save in list
      for (int j = 0; j < headings.Length; j++) {
        string heading = headings[j].Trim();
        if (heading != null && heading != string.Empty) {
          // Rows shorter than the header fill their missing columns with empty strings, and blank
          // headings are skipped.
          newObj[heading] = j < data.Length ? data[j].Replace("\"", string.Empty) : string.Empty;
        }
      }

      dataArray[i - 1] = newObj;
    }
    return dataArray;
  }
}
