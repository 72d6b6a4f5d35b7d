namespace OutlookSyncDb.Common
{
    /// <summary>
    /// Ein benannter Wert, der einem Protokolleintrag als <c>Name=Wert</c> angehängt wird.
    /// </summary>
    public class NameValuePair
    {
        private readonly string text;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="NameValuePair"/>-Klasse.
        /// </summary>
        public NameValuePair(string name, object value)
        {
            text = name + "=" + value;
        }

        /// <inheritdoc/>
        public override string ToString() => text;
    }
}
