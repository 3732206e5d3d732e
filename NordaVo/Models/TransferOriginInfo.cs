/*
 * Summarises transfers per origin company as a count and a MAUI Color for that company.
 */
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    public class TransferOriginInfo
    {
        public string CompanyName { get; set; }
        public int TransferCount { get; set; }
        public Color IdentifierColor { get; set; }
    }
}
