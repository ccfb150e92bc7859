namespace Client.MirSounds
{
    /// <summary>
    /// The sounds the controls name. There are no sound files and no audio device here: nothing plays.
    /// </summary>
    public enum SoundList
    {
        None,
        ButtonA
    }
}
