/*
 * Holds three strings describing a fault (an offset, a module name and a module version), each
 * exposed through a property that reads and writes its private field unchanged.
 */
namespace Interop {
  public class FaultData {
    private string faultOffset;
    private string faultingModuleName;
    private string faultingModuleVersion;

    public string m_strFaultOffset {
      get {
        return faultOffset;
      }
      set {
        faultOffset = value;
      }
    }

    public string m_strFaultingModuleName {
      get {
        return faultingModuleName;
      }
      set {
        faultingModuleName = value;
      }
    }

    public string m_strFaultingModuleVersion {
      get {
        return faultingModuleVersion;
      }
      set {
        faultingModuleVersion = value;
      }
    }

    /// <summary>
    /// Sets nothing, so all three fields stay null until assigned, and no value is ever validated
    /// or parsed.
    /// </summary>
    public FaultData()
    {}
  }
}
