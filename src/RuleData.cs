namespace Access_Control
{
    /// <summary>
    /// One access rule as text, one row of the rules that ShowRightsForm lists.
    /// </summary>
    public class RuleData
    {
        public string Type;
        public string Name;
        public string Rights;
    }
}
