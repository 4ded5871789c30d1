using UnityEngine;

public static class CyPlayerMgr
{
    public static CyPlayer LocalPlayer { get; internal set; }
}

/// <summary>
/// The in-game player: its model (the default one or a custom block model) and its trail, as child
/// objects.
/// </summary>
public class CyPlayer : MonoBehaviour
{
    private GameObject _model;
    private GameObject _defaultModel;
    private GameObject _trail;

    private void Awake()
    {
        CyPlayerMgr.LocalPlayer = this;

        _model = AddChild("Model", transform);
        _defaultModel = AddChild("DefaultModel", _model.transform);
        _trail = AddChild("Trail", transform);
    }

    private static GameObject AddChild(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }

    public void SetModelVisibility(bool isVisible)
    {
        _model.SetActive(isVisible);
    }

    public void SetTrailEffectVisibility(bool isVisible)
    {
        _trail.SetActive(isVisible);
    }

    public void ChangeToDefaultModel()
    {
        _defaultModel.SetActive(true);
    }

    /// <summary>
    /// Puts the custom model under the player in place of the default one.
    /// </summary>
    public void ChangeToCustomModel(GameObject model)
    {
        _defaultModel.SetActive(false);
        model.transform.parent = _model.transform;
        model.transform.localPosition = Vector3.zero;
    }
}
