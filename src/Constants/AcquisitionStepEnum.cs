namespace BrimerelFisher.Xcalibur.Gateshead.Constants
{
    /// <summary>
    /// The acquisition step to take after an equilibration
    /// </summary>
    public enum AcquisitionStepEnum
    {
        None,
        Start
    }
}
