// Plain stand-in for the Plugin.Maui.Audio package: playing a sound prints to Console.Out.
namespace Plugin.Maui.Audio;

public class AudioManager
{
    public static AudioManager Current { get; } = new();

    public IAudioPlayer CreatePlayer(Stream audioStream) => new AudioPlayer(Path.GetFileName((audioStream as FileStream)?.Name));

    class AudioPlayer(string name) : IAudioPlayer
    {
        public bool IsPlaying => false;
        public void Play() => Console.WriteLine("[sound] play " + name);
        public void Stop() { }
    }
}

public interface IAudioPlayer
{
    bool IsPlaying { get; }
    void Play();
    void Stop();
}
