/*
 * Sets the FireStarter's countdowns for the next new fire and the next ash sweep from characters
 * 24 to 31 of a level ID, mapping each character through an AnimationCurveData. A level load
 * resets both read positions and regenerates. Each fire start or sweep start re-rolls the matching
 * countdown from the next position.
 */
using UnityEngine;

public class FireGenerator : IGenerator
{
	protected char[] ids;
	FireStarter fireStarter;
	protected int cleanSweepIndex;
	protected int nextFireIndex;
	protected int defaultNextFireIndex;

	public AnimationCurveData stepsUntilNextCleanSweep;
	public AnimationCurveData stepsUntilNextFireStarts;

	public override int GetGeneratorVersion()
	{
		return 0;
	}

	void Start () 
	{
		Board.OnLoadLevel += HandleOnLoadLevel;
		fireStarter = FindObjectOfType <FireStarter>();
		FireStarter.OnFireStarted += HandleOnFireStarted;
		FireStarter.OnCleanSweepAshStarted += HandleOnCleanSweepAshStarted;
	}

	void OnDestroy()
	{
		Board.OnLoadLevel -= HandleOnLoadLevel;
		FireStarter.OnFireStarted -= HandleOnFireStarted;
		FireStarter.OnCleanSweepAshStarted -= HandleOnCleanSweepAshStarted;
	}

	void HandleOnLoadLevel (string levelID, Level lvl)
	{
		nextFireIndex = defaultNextFireIndex;
		cleanSweepIndex = 0;
		GenerateFromID(levelID);
	}

	void HandleOnCleanSweepAshStarted(FireStarter fs)
	{
		ReRollCleanSweep();
	}

	void HandleOnFireStarted(FireStarter fs)
	{
		ReRollNextFire();
	}

	public override void GenerateFromID(string ID)
	{
		ids = ID.Substring(24, idStringLength).ToCharArray();
		ReRollCleanSweep();
		ReRollNextFire();
	}

	void ReRollCleanSweep()
	{
		// The index advances by 3 modulo 8, so it visits 0, 3, 6, 1, 4, 7, 2, 5 before repeating.
		fireStarter.stepsUntilNextCleanSweep = Mathf.RoundToInt(stepsUntilNextCleanSweep.Evaluate(ToIndexFloat(ids[cleanSweepIndex])));
		cleanSweepIndex = (cleanSweepIndex + 3) % idStringLength;
	}

	void ReRollNextFire()
	{
		float fireIndex = ToIndexFloat (ids[nextFireIndex]);
		// A character that maps to 0 skips the curve and uses the fixed constant as the step
		// count.
		fireStarter.stepsUntilNextFireStarts = Mathf.RoundToInt(fireIndex != 0 ? stepsUntilNextFireStarts.Evaluate(fireIndex) : 2.1464836e9f);
		nextFireIndex = (nextFireIndex + 3) % idStringLength;
	}
}
