/*
 * Counts races across sessions in a stored player preference that newRace increments by one, and
 * passes through the analytics first-session flag.
 */
using com.beltelor.LORVARELGame;
using com.beltelor.CalroRa.Data;

namespace Code {
  public class GamePrefs {
    readonly PrefVal<int>
      _racesSinceInstallation = PrefVal.player.integer("races-since-installation");
    
    public int racesSinceInstallation => _racesSinceInstallation.value;
    
    public bool firstSession => LORVARELGameAnalytics.firstSession;
    
    public void newRace() => _racesSinceInstallation.value++;
  }
}
