/*
 * Daily login notice kinds, numbered 1001 and 1002.
 */
namespace TorreDor {
    public enum NoticeType {
        checkIn = 1001,
        continousLoginBonus = 1002,
    }
}
