using System.Data;

namespace SeldeMex.General
{
    /// <summary>
    /// One named SQL parameter; the DB managers add it to their command with this name, value and
    /// type. The name may be given with or without the leading "@".
    /// </summary>
    public class Parameter
    {
        public Parameter(string name, object value, SqlDbType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; set; }
        public object Value { get; set; }
        public SqlDbType Type { get; set; }
    }
}
