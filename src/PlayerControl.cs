using UnityEngine;

/// <summary>
/// The player's tank; NPCControl adds to its score for each kill.
/// </summary>
public class PlayerControl : MonoBehaviour
{
	public	int	playerScore;
	
	public	void	SetPlayerScore(int score)
	{
		playerScore	+=	score;
	}
}
