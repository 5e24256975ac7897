/// <summary>
/// Names every sound event the game can trigger, from music to collisions and UI clicks. None sits
/// mid-list, so the zero default is Music, not None.
/// </summary>
public enum SoundEventType
{
    Music,
    Jump,
    Land,
    Die,
    Shooriken,
    MetalCollision,
    TockCollision,
    Electricity,
    Click,
    StartLevel,
    EndLevel,
    Win,
    Lose,
    WallSlide,
    WinPlayer,
    LandPlayer,
    None,
    Pop,
    Water,
    SingleMusicNormal,
    SingleMusicHappy,
    SingleMusicCunning,
    SingleMusicIntense,
    Ventilator2,
    GrappleColision,
    StoryTextAppear,
    ArenaMusic1,
    ArenaMusic2,
    ArenaMusic3,
    ArenaMusicInfo,
    SoundLevelUp,
    Yaaaaay,
    SoundOnApplicationStart
}
