/*
 * Platform values Unity and CloudScript, numbered 0 and 1.
 */
namespace HeliumMetagame.Util {
    public enum Platform {
        Unity, CloudScript
    }
}
