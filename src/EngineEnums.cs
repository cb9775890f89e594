/*
 * Engine enums for card sizes, reel layouts and platforms.
 */
namespace Engine
{
    public enum CardSize { Regular, Single, Tall, Deluxe }

    public enum ViewType { ThreeReel, FiveReel, SingleReel }

    public enum Platform { Windows, Android, Kindle, iOS }
}
