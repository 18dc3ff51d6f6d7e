// Stand-in for the old Jint "JintEngine" API that the Script part's BranoniaScript calls, which no registry
// serves. The work is handed to the Jint 4 package's Engine.
using System;
using System.Collections;
using Acornima.Ast;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Jint
{
	public class JintEngine
	{
		private readonly Engine _engine;

		public JintEngine()
		{
			_engine = new Engine(options => options.SetTypeConverter(engine => new ArrayListTypeConverter(engine)));
		}

		/// <summary>
		/// Jint 4 lets scripts reach only the objects handed to them, so there is nothing to switch
		/// off.
		/// </summary>
		public void DisableSecurity()
		{
		}

		/// <summary>
		/// Step debugging is never attached, so the mode changes nothing.
		/// </summary>
		public void SetDebugMode(bool debugMode)
		{
		}

		public JintEngine SetParameter(string name, object value)
		{
			_engine.SetValue(name, value);
			return this;
		}

		/// <summary>
		/// Runs the text and returns its completion value as a CLR object: undefined and null give
		/// null, a wrapped CLR object gives that object. A top-level "var x;" with no initializer
		/// makes x undefined again, as a fresh declaration would.
		/// </summary>
		public object Run(string script)
		{
			var prepared = Engine.PrepareScript(script);
			foreach (var statement in prepared.Program.Body)
			{
				var declaration = statement as VariableDeclaration;
				if (declaration == null || declaration.Kind != VariableDeclarationKind.Var)
					continue;

				foreach (var declarator in declaration.Declarations)
				{
					var identifier = declarator.Id as Identifier;
					if (declarator.Init == null && identifier != null)
						_engine.SetValue(identifier.Name, JsValue.Undefined);
				}
			}

			return _engine.Evaluate(prepared).ToObject();
		}

		/// <summary>
		/// Hands a JS array to a parameter of type ArrayList as an ArrayList of its elements.
		/// </summary>
		private class ArrayListTypeConverter : DefaultTypeConverter
		{
			public ArrayListTypeConverter(Engine engine)
				: base(engine)
			{
			}

			public override bool TryConvert(object value, Type type, IFormatProvider formatProvider, out object converted)
			{
				if (type == typeof(ArrayList) && value is IEnumerable && !(value is string))
				{
					converted = new ArrayList();
					foreach (var item in (IEnumerable)value)
						((ArrayList)converted).Add(item);
					return true;
				}

				return base.TryConvert(value, type, formatProvider, out converted);
			}

			public override object Convert(object value, Type type, IFormatProvider formatProvider)
			{
				object converted;
				if (type == typeof(ArrayList) && TryConvert(value, type, formatProvider, out converted))
					return converted;

				return base.Convert(value, type, formatProvider);
			}
		}
	}
}
