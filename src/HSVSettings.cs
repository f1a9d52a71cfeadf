/// <summary>
/// A serializable class with no fields or behaviour.
/// </summary>
[System.Serializable]
public class HSVSettings {
}
