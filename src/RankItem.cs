/// <summary>
/// One row of the multiplayer ranking: its place in the list, rank, car and games won and lost.
/// </summary>
[System.Serializable]
public class RankItem {
	public int listIndex;
	public int rank = -1;
	public int carID;
	public string userID = "";
	public int userWin;
	public int userLose;

	public RankItem()
	{
	}

	public RankItem(int rank, int carID, string userID, int userWin, int userLose)
	{
		this.rank = rank;
		this.carID = carID;
		this.userID = userID;
		this.userWin = userWin;
		this.userLose = userLose;
	}

	public RankItem(int listIndex, int rank, int carID, string userID, int userWin, int userLose) : this(rank, carID, userID, userWin, userLose)
	{
		this.listIndex = listIndex;
	}
}
