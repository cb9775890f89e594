/*
 * A bet holds one amount; GameConfig lists these per level and machine.
 */
namespace Engine
{
    public class Bet
    {
        public double Amount;
    }
}
