public class GameEnum {
	public enum PlayerType { Player1, Player2 }

	// The first eight are slot numbers, in the order BTNodeScript.GetVectorOfADirection lists them.
	public enum NodeDirection { Up, NorthEat, Right, SouthEat, Down, SouthWest, Left, NorthWest, None }
}
