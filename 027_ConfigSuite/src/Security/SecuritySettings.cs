using System;
using System.Runtime.Serialization;

namespace ConfigSuite.Security;

/// <summary>
/// Represents the security settings of the application
/// </summary>
[DataContract(Name = "SecuritySettings", Namespace = "ConfigSuite.Security")]
public class SecuritySettings : IDisposable
{
    /// <summary>
    /// Indicates whether the system has accounts with periodical disconnection at idle times
    /// </summary>
    [DataMember(Name = "HasLoggoffIdle")] private bool _hasLoggoffIdle;

    /// <summary>
    /// Gets or sets whether the system has accounts with periodical disconnection at idle times
    /// </summary>
    public bool HasLoggoffIdle
    {
        // The misspelled "Loggoff" member names are part of the serialized contract. Renaming the
        // DataMember Name would make existing stored settings stop mapping to this field.
        get => _hasLoggoffIdle;
        set => _hasLoggoffIdle = value;
    }

    /// <summary>
    /// Represents the number of minutes of unattended keystrokes before a client system logoffs automatically
    /// </summary>
    [DataMember(Name = "LoggoffIdleTime")] private int _loggoffIdleTime = 1;

    /// <summary>
    /// Gets or sets the number of minutes of unattended keystrokes before a client system logoffs automatically
    /// </summary>
    public int LoggoffIdleTime
    {
        // No range check is made here, so zero or negative minutes are stored as given. The
        // default of 1 applies only to instances built with new. DataContractSerializer skips
        // field initializers and constructors, so when this member is missing from a payload it
        // reads back as 0.
        get => _loggoffIdleTime;
        set => _loggoffIdleTime = value;
    }

    /// <summary>
    /// Indicates whether the system has accounts *temporaly* blocked at disconnection tries
    /// </summary>
    [DataMember(Name = "HasLoginBlocked")] private bool _hasLoginBlocked;

    /// <summary>
    /// Gets or sets whether the system has accounts *temporaly* blocked at disconnection tries
    /// </summary>
    public bool HasLoginBlocked
    {
        get => _hasLoginBlocked;
        set => _hasLoginBlocked = value;
    }

    /// <summary>
    /// Represents the number of tries to accomplish the completion of authentication
    /// </summary>
    [DataMember(Name = "LoginBlockedTries")] private int _loginBlockedTries = 3;

    /// <summary>
    /// Gets or sets the number of tries to accomplish the completion of authentication
    /// </summary>
    public int LoginBlockedTries
    {
        // The default of 3 is lost on deserialization when the member is absent, because the field
        // is left at 0. Any value is accepted, including 0 and negatives, so callers must decide
        // what those mean.
        get => _loginBlockedTries;
        set => _loginBlockedTries = value;
    }

    /// <summary>
    /// Represents the number of minutes for an account to be temporally blocked
    /// </summary>
    [DataMember(Name = "LoginBlockedTime")] private int _loginBlockedTime = 1;

    /// <summary>
    /// Gets or sets the number of minutes for an account to be temporally blocked
    /// </summary>
    public int LoginBlockedTime
    {
        // The default of 1 minute, like the other defaults, exists only for new instances, not
        // deserialized ones. There is no bound.
        get => _loginBlockedTime;
        set => _loginBlockedTime = value;
    }

    /// <summary>
    /// Indicates whether the system is configured to forbid disconnection at wrong tries to give the electronic signature
    /// </summary>
    [DataMember(Name = "HasLoggoffWrongEsign")] private bool _hasLoggoffWrongEsign;

    /// <summary>
    /// Gets or sets whether the system is configured to forbid disconnection at wrong tries to give the electronic signature
    /// </summary>
    public bool HasLoggoffWrongEsign
    {
        get => _hasLoggoffWrongEsign;
        set => _hasLoggoffWrongEsign = value;
    }

    /// <summary>
    /// Represents the number of tries an user can fail when providing the electronic signature to perform a critical operation
    /// </summary>
    [DataMember(Name = "LoggofWrongEsignTries")] private int _loggofWrongEsignTries = 3;

    /// <summary>
    /// Gets or sets the number of tries an user can fail when providing the electronic signature to perform a critical operation
    /// </summary>
    public int LoggofWrongEsignTries
    {
        // The property and member name "LoggofWrongEsignTries" uses a single "f", unlike the other
        // "Loggoff" names. It must stay as written to match stored payloads.
        get => _loggofWrongEsignTries;
        set => _loggofWrongEsignTries = value;
    }

    /// <summary>
    /// Indicates whether the password have upper case characters
    /// </summary>
    [DataMember(Name = "HasPasswordUpperCase")] private bool _hasPasswordUpperCase;

    /// <summary>
    /// Gets or sets whether the password have upper case characters
    /// </summary>
    public bool HasPasswordUpperCase
    {
        // Like the other password-rule flags, this field is false after deserialization when its
        // member is missing.
        get => _hasPasswordUpperCase;
        set => _hasPasswordUpperCase = value;
    }

    /// <summary>
    /// Indicates whether the password have lower case characters
    /// </summary>
    [DataMember(Name = "HasPasswordLowerCase")] private bool _hasPasswordLowerCase;

    /// <summary>
    /// Gets or sets whether the password have lower case characters
    /// </summary>
    public bool HasPasswordLowerCase
    {
        get => _hasPasswordLowerCase;
        set => _hasPasswordLowerCase = value;
    }

    /// <summary>
    /// Indicates whether the password have numeric characters
    /// </summary>
    [DataMember(Name = "HasPasswordNumbers")] private bool _hasPasswordNumbers;

    /// <summary>
    /// Gets or sets whether the password have numeric characters
    /// </summary>
    public bool HasPasswordNumbers
    {
        get => _hasPasswordNumbers;
        set => _hasPasswordNumbers = value;
    }

    /// <summary>
    /// Indicates whether the password have speical characters
    /// </summary>
    [DataMember(Name = "HasPasswordSpecialCharacters")] private bool _hasPasswordSpecialCharacters;

    /// <summary>
    /// Gets or sets whether the password have speical characters
    /// </summary>
    public bool HasPasswordSpecialCharacters
    {
        get => _hasPasswordSpecialCharacters;
        set => _hasPasswordSpecialCharacters = value;
    }

    /// <summary>
    /// Indicates whether the password have a minimum length
    /// </summary>
    [DataMember(Name = "HasPasswordMinLength")] private bool _hasPasswordMinLength;

    /// <summary>
    /// Gets or sets whether the password have a minimum length
    /// </summary>
    public bool HasPasswordMinLength
    {
        get => _hasPasswordMinLength;
        set => _hasPasswordMinLength = value;
    }

    /// <summary>
    /// Represents the minimum length of the password
    /// </summary>
    [DataMember(Name = "PasswordMinLength")] private int _passwordMinLength = 8;

    /// <summary>
    /// Gets or sets the minimum length of the password
    /// </summary>
    public int PasswordMinLength
    {
        // The default of 8 holds only for new instances. A payload without "PasswordMinLength"
        // yields 0. The value matters only while HasPasswordMinLength is true, but it is kept and
        // serialized either way.
        get => _passwordMinLength;
        set => _passwordMinLength = value;
    }

    /// <summary>
    /// Indicates whether the password has a expiration period
    /// </summary>
    [DataMember(Name = "HasExpirationPeriod")] private bool _hasExpirationPeriod;

    /// <summary>
    /// Gets or sets whether the password has a expiration period
    /// </summary>
    public bool HasExpirationPeriod
    {
        get => _hasExpirationPeriod;
        set => _hasExpirationPeriod = value;
    }

    /// <summary>
    /// Represents the quant of days the password is valid
    /// </summary>
    [DataMember(Name = "ExpirationPeriodDays")] private int _expirationPeriodDays = 1;

    /// <summary>
    /// Gets or sets the quant of days the password is valid
    /// </summary>
    public int ExpirationPeriodDays
    {
        // The default of 1 day applies only to new instances, and a deserialized payload without
        // this member leaves 0. There is no lower or upper bound.
        get => _expirationPeriodDays;
        set => _expirationPeriodDays = value;
    }

    /// <summary>
    /// Indicates whether the first login requires that the user changes the password
    /// </summary>
    [DataMember(Name = "HasFirstLoginChanged")] private bool _hasFirstLoginChanged;

    /// <summary>
    /// Gets or sets whether the first login requires that the user changes the password
    /// </summary>
    public bool HasFirstLoginChanged
    {
        get => _hasFirstLoginChanged;
        set => _hasFirstLoginChanged = value;
    }

    /// <summary>
    /// Indicates whether the last passwords cannot be repeated
    /// </summary>
    [DataMember(Name = "HasRepeatPasswordLast")] private bool _hasRepeatPasswordLast;

    /// <summary>
    /// Gets or sets whether the last passwords cannot be repeated
    /// </summary>
    public bool HasRepeatPasswordLast
    {
        get => _hasRepeatPasswordLast;
        set => _hasRepeatPasswordLast = value;
    }

    /// <summary>
    /// Represents the number of recent passwords that cannot be repeated
    /// </summary>
    [DataMember(Name = "RepeatPasswordLast")] private int _repeatPasswordLast = 5;

    /// <summary>
    /// Gets or sets the number of recent passwords that cannot be repeated
    /// </summary>
    public int RepeatPasswordLast
    {
        // The default of 5 is not restored on deserialization. A missing member gives 0. The value
        // is paired with HasRepeatPasswordLast and is stored even while that flag is false.
        get => _repeatPasswordLast;
        set => _repeatPasswordLast = value;
    }

    /// <summary>
    /// Flag to detect redundant calls
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Dispose the class
    /// </summary>
    public void Dispose()
    {
        // The class holds no unmanaged resources. This follows the standard dispose pattern so
        // that derived classes can add cleanup in Dispose(bool).
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// This virtual method can be overridden to implement a non-empty Dispose method
    /// </summary>
    /// <param name="disposing">Disposing or finalizing</param>
    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls are allowed. After the first call this only sets the flag, and a
        // derived override can check it to avoid releasing twice. The flag is not a DataMember, so
        // a deserialized instance always starts undisposed.
        if (!_disposed)
        {
            _disposed = true;
        }
    }
}
