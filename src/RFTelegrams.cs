/*
 * Collects the fields of one RF telegram in a single lazily created shared instance: a destination
 * address, a counter limited to 0 to 7, and a data buffer that grows as bytes are set by index.
 */
namespace TR131_mc
{
  internal class RFTelegrams
  {
    #region Var
    static RFTelegrams m_instance;
    ushort m_DestAddr;
    ushort m_RC;
    byte[] m_Data;
    #endregion

    #region Ctor
    RFTelegrams()
    {
    }
    #endregion

    #region Functions
    internal static RFTelegrams Instance()
    {
      if (m_instance == null)
      {
        m_instance = new RFTelegrams();
      }
      return m_instance;
    }
    #endregion

    #region PropertyMethods
    internal ushort DestAddr
    {
      get { return m_DestAddr; }
      set { m_DestAddr = value; }
    }
    internal ushort RC
    {
      get { return m_RC; }
      set
      {
        // Values above 7 wrap to 0 rather than being rejected, so setting 9 stores 0.
        if (value > 7) value = 0;
        
        m_RC = value; 
      }
    }
    internal byte this[ushort iIndex]
    {
      set
      {
        SetDataAtIndex(iIndex, value);
      }
    }
    internal byte[] Data
    {
      get { return m_Data; }
    }
    #endregion

    #region private functions
    /// <summary>
    /// Grows the buffer to exactly iIndex + 1 bytes when needed. Setting index 4 on an empty buffer
    /// gives five bytes, the first four of them zero, and earlier contents are kept on growth.
    /// </summary>
    void SetDataAtIndex(ushort iIndex, byte value)
    {
      if (m_Data == null)
      {
        m_Data = new byte[iIndex + 1];
      }
      if (iIndex >= m_Data.Length)
        System.Array.Resize<byte>(ref m_Data, iIndex + 1);

      m_Data[iIndex] = value;
    }
    #endregion
  }
}
