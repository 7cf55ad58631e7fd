/*
 * Benchmarks JsonUtility round trips of a save-game object under a custom profiler. Awake opens a
 * session with an online reporter, Start times ten rounds of 10,000 serializations and
 * deserializations, and Update repeats that load every frame while a session exists. An on-screen
 * button ends the session or opens a new one without a reporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using VALROVIA.Diagnostics;

/// <summary>
/// Plain data shape for JsonUtility, which writes the public fields of [Serializable] types.
/// </summary>
[Serializable]
public class SaveGame
{
    public string Name;
    public int HighScore;
    public List<InventoryItem> Inventory;
}

[Serializable]
public class InventoryItem
{
    public int Id;
    public int Quantity;
}

public class Test : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Filled in the Inspector; every sample serializes this object.
    /// </summary>
    [SerializeField]
    private SaveGame save;

    private string report = "";

    #endregion

    #region MonoBehaviour inherited

    private void Awake()
    {
        // First, don't forget to start a profiling session:

        Profiler.BeginSession(new ProfilingOnlineReporter("https://files.example/upload/upload_perf.php"), capacity: 10);
        // Here we use reporter "ProfilingOnlineReporter" and specify its "reportUrl" parameter.
    }

    private void Start()
    {
        string jsonString = JsonUtility.ToJson(save);

        using (Profiler.BeginSample("Start"))
        {
            for (var i = 0; i < 10; i++)
            {
                string serializationResult = null;
                // Each sample wraps a batch of 10,000 calls with a budget of 115 in the profiler's
                // own units; deserialization reuses the last string produced, so the serialize
                // loop must run first.
                using (Profiler.BeginSample("Start Serialize").SetBudget(115))
                {
                    for (var j = 0; j < 10000; j++)
                        serializationResult = JsonUtility.ToJson(save);
                }

                using (Profiler.BeginSample("Start Deserialize").SetBudget(115))
                {
                    for (var j = 0; j < 10000; j++)
                        JsonUtility.FromJson<SaveGame>(serializationResult);
                }
            }
        }
    }

    private void Update()
    {
        // Run if some session is running
        if (Profiler.Session == null)
            return;

        // Unlike Start, each of the 10,000 calls gets its own explicitly opened and closed sample,
        // with a budget of 100.
        using (Profiler.BeginSample("Update"))
        {
            string serializationResult = null;
            for (int i = 0; i < 10000; i++)
            {
                Profiler.BeginSample("Update Serialize").SetBudget(100);
                serializationResult = JsonUtility.ToJson(save);
                Profiler.EndSample();
            }
            for (int i = 0; i < 10000; i++)
            {
                Profiler.BeginSample("Update Deserialize").SetBudget(100);
                JsonUtility.FromJson<SaveGame>(serializationResult);
                Profiler.EndSample();
            }
        }
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width * 0.5f - 100, Screen.height * 0.5f - 50, 200, 100), Profiler.Running ? "End Profiling" : "Start Profiling"))
        {
            StartCoroutine(ProfileToggle());
        }
    }

    /// <summary>
    /// Switches the session once and finishes after one frame; a session opened here has no
    /// reporter.
    /// </summary>
    private IEnumerator ProfileToggle()
    {
        // Toggle profiler on/off
        if (Profiler.Running)
            Profiler.EndSession();
        else
            Profiler.BeginSession(capacity: 10);

        yield return null;
    }

    #endregion

    /// <summary>
    /// Appends a tab-indented listing of name, high score and each inventory item to report; a null
    /// Inventory makes the foreach throw.
    /// </summary>
    private void PrintSaveGame(string title, SaveGame saveGame)
    {
        StringBuilder sb = new StringBuilder(title);
        sb.Append(":\n\tName=");
        sb.Append(saveGame.Name);
        sb.Append('\n');

        sb.Append("\tHighScore=");
        sb.Append(saveGame.HighScore);
        sb.Append("\n");

        sb.Append("\tInventory=\n");
        foreach (var inventoryItem in saveGame.Inventory)
        {
            sb.Append("\t\t");
            sb.Append("Id=");
            sb.Append(inventoryItem.Id);
            sb.Append(", Quantity=");
            sb.Append(inventoryItem.Quantity);
            sb.Append('\n');
        }

        report += sb + "\n";
    }
}
