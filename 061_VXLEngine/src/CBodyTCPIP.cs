using System;

namespace VXLEngine
{
    /// <summary>
    /// One item of a VXL link as the TCP/IP client (Kernel.Tools.PhiTCPIPClientHandler) reads and
    /// writes it: the item's address on the server, its index in the link (the Cantor pairing of its
    /// group and its place there, VXLGroup.Add), whether it is valid, and its data buffer and history
    /// flag, which the text link leaves unused.
    /// </summary>
    public struct CBodyTCPIP
    {
        public string m_pszItem;
        public IntPtr m_pValorDado;
        public int m_nTamVetorValorDado;
        public bool m_bHistorico;
        public bool m_bValidItem;
        public int m_nIndexBody;
    }
}
