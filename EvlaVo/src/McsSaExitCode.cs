namespace EvlaVo
{
    /// <summary>
    /// Exit codes of the standalone mode (/sageapi); Program exits with the value. They share the
    /// numbers Program uses for its own exits: 1 unknown option, 2 database (FluentNHibernate)
    /// error, 3 web error, 4 unauthorised, 10 any other failure.
    /// </summary>
    public enum McsSaExitCode
    {
        OK = 0,
        Success = OK,
        CannotReadHeader = 2,
        CommunicationFailure = 3,
        Unauthorized = 4,
        Failed = 10
    }
}
