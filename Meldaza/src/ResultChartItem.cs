/*
 * Plain data holder pairing an integer percentage with legend text, with no range checks on either
 * value.
 */
namespace Meldaza
{
    public class ResultChartItem
    {
        public int Porcentage { get; set; }
        public string Lagend { get; set; }
    }
}
