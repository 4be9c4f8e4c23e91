namespace Assets.Scripts.Audio{
    // One AudioSource per value on each turret (TurretSoundEffectRelay); 2 and 3 are the charge sources.
    public enum AudioSourceId{
        Fire = 0,
        Reload = 1,
        Charge = 2,
        UnreloadedCharge = 3,
        Spawn = 4,
        Damage = 5,
        Destruction = 6
    }
}
