using UnityEngine;

/// <summary>
/// Development switches, read once from Resources/Config/TestConfig; all are off in a release.
/// </summary>
[System.Serializable]
public class TestConfig
{
    public int level;
    public int coin;
    public int ExtraWordLevel;
    public bool Silence;
    public bool TestLevel;
    public bool TestSpin;
    public bool TestSuperSale;
    public bool CheckLevel;

    private static TestConfig instance;

    public static TestConfig Instance
    {
        get
        {
            if (instance == null)
            {
                instance = JsonUtility.FromJson<TestConfig>(Resources.Load<TextAsset>("Config/TestConfig").text);
            }
            return instance;
        }
    }
}
