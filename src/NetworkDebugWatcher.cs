/*
 * Draws a Photon network panel showing connection status and detail, plus player and room facts
 * when connected or in a room, all above a scroll view. Inside the scroll view it cycles the
 * Photon log level and keeps the peer's traffic-stats switch in line with statsOn. It also prints
 * message totals and per-second averages from the peer's game-level traffic stats. Three toggles
 * keep their state in public fields between passes and open the extra sections: stats controls,
 * raw incoming and outgoing traffic, and health timings. OnUpdate scrolls the view on a one-finger
 * drag.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class NetworkDebugWatcher : ADebugWatcher
{
    /// <summary>
    /// Each of these three bools is written back from its toggle on every GUI pass.
    /// </summary>
    public bool healthStatsVisible;
    public bool trafficStatsOn;
    public bool buttonsOn;

    public bool statsWindowOn = true;
    public bool statsOn = true;        // enable/disable stats to get rid of the (small) performance hit

    private Vector2 scrollViewPos = Vector2.zero;
    //--------------------------------------------

    public override string Title
    {
        get { return "NETWORK"; }
    }

    //--------------------------------------------

    protected override void OnDisplayGUI()
    {

        // These labels are drawn before BeginScrollView, so they stay in place while the rest
        // scrolls.
        ConnectionState currentConnectionState = PhotonNetwork.connectionState;

        GUILayout.Label("Status : " + currentConnectionState.ToString());

        ClientState currentState = PhotonNetwork.connectionStateDetailed;

        GUILayout.Label("Details : " + currentState.ToString());

        if (PhotonNetwork.connected)
        {
            GUILayout.Label("Client name : " + PhotonNetwork.playerName);
            GUILayout.Label("Is master client : " + PhotonNetwork.isMasterClient);
        }

        if (PhotonNetwork.inRoom)
        {
            GUILayout.Label("Room name : " + PhotonNetwork.room.name);
            GUILayout.Label("Player count : " + PhotonNetwork.room.playerCount.ToString());
        }

        this.scrollViewPos = GUILayout.BeginScrollView(this.scrollViewPos, false, false);

        bool clicked = GUILayout.Button("LOG : " + PhotonNetwork.logLevel);
        if (clicked)
        {
            // Adding one steps to the next log level, and anything past 2 wraps to ErrorsOnly, so
            // presses cycle through three levels.
            PhotonNetwork.logLevel = (PhotonLogLevel)PhotonNetwork.logLevel + 1;
            if ((int)PhotonNetwork.logLevel > 2)
            {
                PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
            }
        }

        // Pushes statsOn to the peer only when the two differ, so checking stats on in the buttons
        // row takes effect on the next pass.
        if (PhotonNetwork.networkingPeer.TrafficStatsEnabled != this.statsOn)
        {
            PhotonNetwork.networkingPeer.TrafficStatsEnabled = this.statsOn;
        }

        bool share = false;

        TrafficStatsGameLevel stats = PhotonNetwork.networkingPeer.TrafficStatsGameLevel;
        // Elapsed stats time in whole seconds; under one second this is 0 and is clamped to 1 so
        // the averages never divide by zero. For example, 2500 ms gives 2, and 11 messages average
        // to 5 per second because integer division drops the remainder.
        long statsMax = PhotonNetwork.networkingPeer.TrafficStatsElapsedMs / 1000;
        if (statsMax == 0) { statsMax = 1; }

        GUILayout.BeginHorizontal();
        this.buttonsOn = GUILayout.Toggle(this.buttonsOn, "buttons");
        this.healthStatsVisible = GUILayout.Toggle(this.healthStatsVisible, "health");
        this.trafficStatsOn = GUILayout.Toggle(this.trafficStatsOn, "traffic");
        GUILayout.EndHorizontal();

        // {0,4} right-aligns each count in four characters; larger counts simply widen the column.
        string trafficStatsGameLevel = string.Format("Out|In|Sum:\t{0,4} | {1,4} | {2,4}", stats.TotalOutgoingMessageCount, stats.TotalIncomingMessageCount, stats.TotalMessageCount);
        string trafficStatsTime = string.Format("{0}sec average:", statsMax);
        string trafficStatsAverage = string.Format("Out|In|Sum:\t{0,4} | {1,4} | {2,4}", stats.TotalOutgoingMessageCount / statsMax, stats.TotalIncomingMessageCount / statsMax, stats.TotalMessageCount / statsMax);

        GUILayout.Label(trafficStatsGameLevel);
        GUILayout.Label(trafficStatsTime);
        GUILayout.Label(trafficStatsAverage);

        if (buttonsOn)
        {

            GUILayout.BeginHorizontal();
            this.statsOn = GUILayout.Toggle(this.statsOn, "stats on");
            // Reset clears the counters and switches stats on directly; if stats on is unchecked,
            // the check above switches them off again on the next pass.
            if (GUILayout.Button("Reset"))
            {
                PhotonNetwork.networkingPeer.TrafficStatsReset();
                PhotonNetwork.networkingPeer.TrafficStatsEnabled = true;
            }
            // share is true only on the pass where To Log is clicked.
            share = GUILayout.Button("To Log");
            GUILayout.EndHorizontal();
        }

        string trafficStatsIn = string.Empty;
        string trafficStatsOut = string.Empty;
        if (trafficStatsOn)
        {
            trafficStatsIn = "Incoming: " + PhotonNetwork.networkingPeer.TrafficStatsIncoming.ToString();
            trafficStatsOut = "Outgoing: " + PhotonNetwork.networkingPeer.TrafficStatsOutgoing.ToString();
            GUILayout.Label(trafficStatsIn);
            GUILayout.Label(trafficStatsOut);
        }

        string healthStats = string.Empty;
        if (healthStatsVisible)
        {
            // Arguments 0 and 1 fill the longest gaps between sends and between dispatches.
            // Arguments 2 and 3 are the longest event callback time and its event code, and 4 and
            // 5 are the same for operation responses. Arguments 6 to 8 are round-trip time, its
            // variance and the count of resent reliable commands.
            healthStats = string.Format("ping: {6}[+/-{7}]ms resent:{8}\nmax ms between\nsend: {0,4} dispatch: {1,4}\nlongest dispatch for:\nev({3}):{2,3}ms op({5}):{4,3}ms",
                                             stats.LongestDeltaBetweenSending,
                                             stats.LongestDeltaBetweenDispatching,
                                             stats.LongestEventCallback,
                                             stats.LongestEventCallbackCode,
                                             stats.LongestOpResponseCallback,
                                             stats.LongestOpResponseCallbackOpCode,
                                             PhotonNetwork.networkingPeer.RoundTripTime,
                                             PhotonNetwork.networkingPeer.RoundTripTimeVariance,
                                             PhotonNetwork.networkingPeer.ResentReliableCommands);

            GUILayout.Label(healthStats);
        }

        if (share)
        {
            // Joins the six strings in display order; sections whose toggle is off contribute
            // empty lines because their strings stay string.Empty.
            string complete = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}",
                trafficStatsGameLevel,
                trafficStatsTime,
                trafficStatsAverage,
                trafficStatsIn,
                trafficStatsOut,
                healthStats);
        }

        GUILayout.EndScrollView();
    }

    //--------------------------------------------

    protected override void OnUpdate()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollViewPos.y += touch.deltaPosition.y;
            }
        }
    }
}
