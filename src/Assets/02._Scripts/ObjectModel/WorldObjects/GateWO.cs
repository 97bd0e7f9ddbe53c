using UnityEngine;
using JalteVex.Garvavik;

/// <summary>
/// Gate vs Terminal: be aware that "Terminal" is a higher-level container containing child "Gates". 
/// A terminal exists to guide passengers of multiple or single destinations to certain gates of access into airplanes
/// </summary>
[System.Serializable]
public class GateWO : AirportEntityWO, IPassengersQueueWO {

    /// <summary>
    /// Stores the key of the destination airport this gate is bound to
    /// </summary>
    [SerializeField]
    [Savable]
    private string _destinationKey;
    public bool isSelectedForBoost;
    /// <summary>
    /// This is serialized so this cannot be a property
    /// </summary>
    [Savable]
    public int _parentTerminalID = -1;

    /// <summary>
    /// Instances and holds a PassengersQueue object for the gate
    /// </summary>
    [Savable]
    public PassengersQueue gatePassengers = new PassengersQueue();

    private AirportWO _destination;
    private ConnectionData _connection;
    private TerminalWO _parentTerminal;


    /*****************************************************************************/
    // Constructor

    public GateWO() {

    }


    // properties -----------------------------

    /// <summary>
    /// Gets or sets the destination airport key of this gate
    /// </summary>
    /// <value>The destination airport key.</value>
    public string DestinationKey {
        get {
            return _destinationKey;
        }
        set {
            _destinationKey = value;
            _destination = null;
            _connection = null;

        }
    }

    public int ParentTerminalID {
        get {
            return _parentTerminalID;
        }
        set {
            _parentTerminalID = value;
            _parentTerminal = null;
        }
    }

    public AirportWO Destination {
        get {
            if (_destination == null) {
                _destination = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKey);
            }
            return _destination;
        }
    }

    public ConnectionData Connection {
        get {
            if (_connection == null) {
                if (ParentAirport != null) {
                    _connection = ParentAirport.GetConnectionByDestinationKey(_destinationKey);
                }
            }
            return _connection;
        }
    }

    public TerminalWO ParentTerminal {
        get {
            if (_parentTerminal == null) {
                if (ParentAirport != null) {
                    _parentTerminal = ParentAirport.Terminals.Find(item => item.ID == _parentTerminalID);
                }
            }
            return _parentTerminal;
        }
    }

    public PassengersQueue GetPassengersQueue() {
        return gatePassengers;
    }
    /*****************************************************************************/
    // Methods

    public override void Dispose() {
        base.Dispose();

        if (gatePassengers != null) {
            gatePassengers.Dispose();
            gatePassengers = null;
        }

        _parentTerminalID = 0;
        _destinationKey = null;
        _destination = null;
        _connection = null;
        _parentTerminal = null;
    }

}
