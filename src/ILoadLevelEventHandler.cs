/*
 * Callbacks receiving trackables kept alive after a level loads, or duplicate trackables that were
 * disabled.
 */
using System.Collections.Generic;


public interface ILoadLevelEventHandler
{
	void OnLevelLoaded(IEnumerable<TrackableBehaviour> keptAliveTrackables);

	void OnDuplicateTrackablesDisabled(IEnumerable<TrackableBehaviour> disabledTrackables);
}
