using UnityEngine;

/// <summary>
/// Shows a level's difficulty as a row of stars, one per point, out of MAX_DIFFICULTY.
/// </summary>
public class CyUiDifficultyDisplay : MonoBehaviour
{
    private const int MAX_DIFFICULTY = 5;

    public void SetDifficulty(int difficulty)
    {
        UILabel label = GetComponent<UILabel>() ?? gameObject.AddComponent<UILabel>();
        label.text = new string('*', difficulty) + new string('-', MAX_DIFFICULTY - difficulty);
    }
}
