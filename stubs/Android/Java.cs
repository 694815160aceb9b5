// Stand-in for the Android platform (Mono.Android): the Java object base with its handle and
// value conversions, JNI attributes, and the java.lang / java.io types the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Android.Runtime
{
    /// <summary>
    /// What every bound Java type is; listener interfaces extend it, so a class deriving from
    /// Java.Lang.Object satisfies them.
    /// </summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; set; }

        public string Connector { get; set; }
    }
}

namespace Java.Interop
{
    using Android.Runtime;

    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // The real JavaCast asks the Java runtime whether the object has the Java type and
            // wraps it if it does; this stub uses a plain .NET cast, which throws
            // InvalidCastException unless the instance already is TResult.
            return (TResult)instance;
        }
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    /// <summary>
    /// Base of every Java type. The handle is a number unique to the instance, standing for the
    /// JNI reference of the real runtime; values converted to Object keep the .NET value.
    /// </summary>
    public class Object : IJavaObject, IDisposable
    {
        static long _lastHandle;
        IntPtr _handle;

        public Object()
        {
            _handle = new IntPtr(Interlocked.Increment(ref _lastHandle));
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref _lastHandle));
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }

        public void Dispose()
        {
            Dispose(true);
            _handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }

        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(string[] value) => value == null ? null : new Boxed(value);
        public static implicit operator Object(Object[] value) => value == null ? null : new Boxed(value);

        public static explicit operator bool(Object value) => Convert.ToBoolean(Unbox(value));
        public static explicit operator int(Object value) => Convert.ToInt32(Unbox(value));
        public static explicit operator long(Object value) => Convert.ToInt64(Unbox(value));
        public static explicit operator float(Object value) => Convert.ToSingle(Unbox(value));
        public static explicit operator double(Object value) => Convert.ToDouble(Unbox(value));
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator string[](Object value) => (string[])Unbox(value);
        public static explicit operator Object[](Object value) => (Object[])Unbox(value);

        static object Unbox(Object value)
        {
            if (value is Boxed boxed)
            {
                return boxed.Value;
            }
            throw new InvalidCastException("Unable to convert instance of type '" + value?.GetType().FullName + "'.");
        }

        /// <summary>
        /// A .NET value as a Java object: strings as java.lang.String, others boxed.
        /// </summary>
        internal static Object FromValue(object value)
        {
            return value switch
            {
                null => null,
                Object javaObject => javaObject,
                string text => new String(text),
                _ => new Boxed(value)
            };
        }

        /// <summary>
        /// A boxed number, boolean or array, as java.lang.Integer and the like hold them.
        /// </summary>
        sealed class Boxed : Object
        {
            public Boxed(object value)
            {
                Value = value;
            }

            public object Value { get; }

            public override string ToString()
            {
                return Value is bool flag ? (flag ? "true" : "false") : Convert.ToString(Value, CultureInfo.InvariantCulture);
            }

            public override bool Equals(object obj)
            {
                return obj is Boxed other && Equals(Value, other.Value);
            }

            public override int GetHashCode()
            {
                return Value.GetHashCode();
            }
        }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message)
        {
        }

        /// <summary>
        /// A real Throwable holds a JNI handle; in this stub it is always IntPtr.Zero, and Dispose
        /// does nothing.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        int Length();

        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String()
        {
            _value = string.Empty;
        }

        public String(string s)
        {
            _value = s ?? throw new ArgumentNullException(nameof(s));
        }

        public int Length() => _value.Length;

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Math : Object
    {
        /// <summary>
        /// Rounds half up, as java.lang.Math.round does (-2.5 gives -2).
        /// </summary>
        public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);
    }
}

namespace Java.IO
{
    using Android.Runtime;

    public interface ISerializable : IJavaObject
    {
    }

    public class File : Java.Lang.Object, ISerializable
    {
        public File(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public static string Separator => "/";

        public string Path { get; }

        public override string ToString() => Path;
    }
}
