namespace Assets.Scripts.Developer.DebugDisplay {

    public class BuildHashDisplay : FormatDisplay {
    }
}
