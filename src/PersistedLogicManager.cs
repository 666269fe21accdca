/*
 * A singleton component that survives scene loads and, on each physics step, turns reset jackpots
 * into win toasts and drives the tournament lifecycle. Awake registers the instance, adds the
 * request component and finds the UI. FixedUpdate first handles jackpot toasts while
 * StartJackpotResetLogic has them enabled. Then it reads experiment flags to choose one of three
 * paths: full tournament handling, completing only the expired tournaments, or doing nothing. The
 * machine name set through SetMachineFilter limits jackpot toasts to that machine but excludes
 * that machine from tournament rewards.
 */
using UnityEngine;
using Engine;
using Assets.SlotMachineLogic;

public class PersistedLogicManager : MonoBehaviour
{
    public static PersistedLogicManager Instance { get; private set; }

    public tk2dSpriteCollection FakeProfilePics;

    bool FirstToasterUpdate = true;
    bool RunJackpotResetLogic;
    string Filter;
    public UILogic UI;
    public ParseRequestManager RequestManager { get; private set; }
    public TournamentManger TournamentManger { get; private set; }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        Instance = this;
        RequestManager = this.gameObject.AddComponent<ParseRequestManager>();
        UI = FindObjectOfType(typeof(UILogic)) as UILogic;
        TournamentManger = new TournamentManger();
    }

    public void StartJackpotResetLogic()
    {
        RunJackpotResetLogic = true;
    }

    public void SuspendJackpotResetLogic()
    {
        RunJackpotResetLogic = false;
    }

    void FixedUpdate()
    {
        var user = UserManager.Instance.User;
        if (RunJackpotResetLogic)
        {
            int numToasts = 0;
            // Each reset entry that passes the filter becomes one toaster with a generated winner
            // name.
            var resetEntries = user.InitJackpotCounters();
            foreach (var entry in resetEntries)
            {
                // With no filter set every entry is shown; with a filter only entries for that
                // machine are shown.
                if (string.IsNullOrEmpty(Filter) || entry.MachineName == Filter)
                {
                    var jpName = string.Empty;
				    // Jackpot names not listed here leave jpName empty, so the title has a blank
				    // jackpot name.
				    switch (entry.JackpotName)
                    {
                        case "MiniJackpot":
						    jpName = "Mini Jackpot";
                            break;
                        case "MajorJackpot":
						    jpName = "Major Jackpot";
                            break;
                        case "GrandJackpot":
						    jpName = "Grand Jackpot";
						    break;
					}

                    var userName = NameGenerator.GenerateName();
                    // The "n0" format adds group separators and drops decimals, so 1234567.8
                    // becomes "1,234,568" in an English culture.
                    var jackpotValue = string.Format("{0:n0}", entry.JackpotValue);

                    UI.ShowProgressiveToaster(new ToasterConfig{Title = string.Format("{0} just won the {1}: {2}!", userName, jpName, jackpotValue) });
                    numToasts++;
                    // Only in the first active pass are the toasts capped at two; later passes
                    // show one for every matching entry.
                    if (numToasts >= 2 && FirstToasterUpdate)
                    {
                        break;
                    }
                }
            }
            // The flag is cleared after the first active pass even if no entry produced a toast.
            FirstToasterUpdate = false;
        }
            
        var tournamentsEnabled = UserManager.Instance.GetExperiment("Tournaments") == 1;
        var tournamentRecordingEnabled = UserManager.Instance.GetExperiment("TournamentRecordingEnabled") == 1;

        // With the Tournaments experiment off, the recording-only mode completes expired
        // tournaments without granting rewards or showing toasts.
        if (!tournamentsEnabled)
        {
            if (!tournamentRecordingEnabled)
                return;
            
            foreach (var id in user.TournamentCollection.Tournaments.Keys)
            {
                if (!user.HasTournamantExpired(id))
                {
                    continue;
                }

                TournamentManger.CompleteTournament(id);
            }

            return;
        }

        // Nothing below runs until the tournament manager reports that it is ready.
        if (!TournamentManger.Ready)
            return;
            
        if (UserManager.Instance.GetExperiment("PrecacheTournaments") == 1)
        {
            foreach (var config in Engine.GameConfig.Instance.TournamentConfigs)
            {
                var id = config.Id;
                // The initializing check keeps repeated physics steps from requesting the same
                // tournament again while an earlier request is still pending.
                if (!user.HasTournamentForMachine(id) && !TournamentManger.IsTournamentInializing(id))
                {
                    TournamentManger.RequestTournament(id, 0);
                }
            }
        }

        var expiredTournaments = user.UpdateTournaments();
        foreach (var machine in expiredTournaments)
        {
            // Unlike the jackpot filter, this one skips the filtered machine, so that machine's
            // tournament is neither rewarded nor completed in this pass.
            if (machine == Filter)
            {
                continue;
            }
                
            var t = user.GetTournamentForMachine(machine);
            // Tournaments without a winning spin are skipped and left uncompleted.
            if (!t.HasWonOneSpin)
            {
                continue;
            }
                
            if (!UserManager.Instance.User.TournamentsDisabled)
            {
                // The place is zero-based: the reward is always granted, but the toast shows only
                // for places 0 to 49, displayed as 1st to 50th.
                int place = user.GetPlaceInTournament(machine);            
                double payout = user.GrantTournamentReward(machine);
                if (place < 50)
                {
                    UI.ShowProgressiveToaster(new ToasterConfig{Title = "You placed " + (place+1).Ordinal() + " in the " + Engine.GameConfig.Instance.GetDisplayString(machine) + " tournament: +" + payout + " credits!" });
                    UI.UpdateCredits(UserManager.Instance.User.Credits);
                }
            }
                    
            // Completion happens even when TournamentsDisabled prevented the reward.
            TournamentManger.CompleteTournament(machine);
        }
    }

    public void SetMachineFilter(string filter)
    {
        this.Filter = filter;
    }
}
