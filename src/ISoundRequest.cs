/// <summary>
/// Implemented by scene objects that need the sound service; SceneInjector hands it to each of
/// them in its Awake.
/// </summary>
public interface ISoundRequest
{
    void InjectSound(ISoundService _service);
}
