using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Collections;

namespace Talnetec
{
	/// <summary>
	/// of the four basic arithmetic operations, two (* and /) are higher in precedence than the other two (+ and -). 
	/// We call * and / "multiplicative operators", + and -, "additive operators".
	/// waves if f(x) = sin(c*x+w*t)/((c*x-v*w*t)*2.0+1.0) c=10 w=2 v=0.1
	/// </summary>
	public class Parser
	{
		private String toParse;
		private char look;
		private int stringIndex;
		private object parse;
		private Type parseType;
		private ILGenerator myIL;
		private ILGenerator conIL;
		private ILGenerator il_setVar;
		private ILGenerator il_setSample;

		private FieldBuilder field_vars;
		private FieldBuilder field_sample;
		private MethodBuilder met_setVar;
		private MethodBuilder met_setSample;

		//********************checking tokens
		private static bool isMulop(char v)
		{
			// '%' counts as multiplicative, so it binds as tightly as * and / and groups left to
			// right with them.
			return v == '*' || v == '/' || v == '%';
		}
		private static bool isAddop(char v)
		{
			return v == '-' || v == '+';
		}
		//********************Generating Commands
		private void mul()
		{
			// The left operand is already on the IL stack, so emitting the right factor and then
			// Mul evaluates a/b*c as (a/b)*c.
			match('*');
			factor();
			myIL.Emit(OpCodes.Mul);
		}

		private void mod()
		{
			match('%');
			factor();
			myIL.Emit(OpCodes.Rem);
		}
		private void div()
		{
			match('/');
			factor();
			myIL.Emit(OpCodes.Div);
		}

		private void add()
		{
			match('+');
			term();
			myIL.Emit(OpCodes.Add);
		}

		private void sub()
		{
			match('-');
			term();
			myIL.Emit(OpCodes.Sub);
		}


		//******************** Match Char
		private bool match(char a)
		{
			//standard match, if not found, complain
			if (look == a)
			{
				readChar();
				return true;
			}
			else
			{
				Console.WriteLine("parse error : " + a + " expected");
				return false;
			}
		}

		//*********set variables
		public void SetVar(int index, double a)
		{
			// The emitted store array holds 255 doubles, so index must be between 0 and 254.
			parseType.InvokeMember("setVar",
				BindingFlags.InvokeMethod,
				null, parse, new object[] { index, a });
		}

		public void SetSample(Hashtable a)
		{
			Console.WriteLine("Parser:SetSample");
			Console.WriteLine(a);
			foreach (object o in a)
			{
				Console.WriteLine("\t" + o);
			}
			parseType.InvokeMember("setSample", BindingFlags.InvokeMethod,
				null, parse, new object[] { a });
		}

		//************* read number
		private void readNumber()
		{
			String number = "";
			double sign = 1;
			// A leading '-' is read as a negative literal only where factor falls through to
			// readNumber, for example at the start of the input or right after '('. In "x-3" the
			// '-' is consumed by expression as subtraction.
			if (look == '-')
			{
				sign = -1;
				readChar();
			}
			// Digits and '.' are collected and handed to double.Parse, with '.' as the decimal
			// point in every culture. An unknown letter collects nothing, and double.Parse("") throws
			// FormatException.
			while (
				(Char.IsNumber(look) || look == '.')
				&& look != '\0')
			{
				number += look;
				readChar();
			}
			myIL.Emit(OpCodes.Ldc_R8, sign * double.Parse(number, System.Globalization.CultureInfo.InvariantCulture));
		}

		private void readNumberInt32()
		{
			String number = "";
			while (
				(Char.IsNumber(look) || look == '.')
				&& look != '\0')
			{
				number += look;
				readChar();
			}

			// Sample keys must be plain integers. A '.' in the key reaches Int32.Parse and throws.
			myIL.Emit(OpCodes.Ldc_I4, Int32.Parse(number));
		}



		private void factor()
		{
			//simple strategy here, if it's a number read it, if it's a paren read inside of it
			if (look == '(')
			{
				match('(');
				expression();
				match(')');
			}
			else if (look == 's')
			{
				match('s');
				match('(');
				expression();
				// The argument expression is emitted first, so its value is on the stack when
				// Math.Sin is called.
				myIL.EmitCall(OpCodes.Call, typeof(Math).GetMethod("Sin"), null);
				match(')');
			}
			else if (look == 'i')
			{
				match('i');
				match('(');
				// i(n) reads this.sample[n]. The key is boxed as an int, so the table must hold
				// int keys with boxed double values. A missing key or a non-double value fails at
				// Unbox when Calculate runs.
				myIL.Emit(OpCodes.Ldarg_0);
				myIL.Emit(OpCodes.Ldfld, field_sample);
				readNumberInt32();
				myIL.Emit(OpCodes.Box, typeof(int));
				myIL.EmitCall(OpCodes.Callvirt, typeof(Hashtable).GetMethod("get_Item"), null);
				myIL.Emit(OpCodes.Unbox, typeof(double));
				myIL.Emit(OpCodes.Ldind_R8);
				match(')');
			}
			else if (look == 'x' || look == 'y' || look == 'z' || look == 't')
			{
				myIL.Emit(OpCodes.Ldarg_0);
				myIL.Emit(OpCodes.Ldfld, field_vars);
				// Variable slots are t=0, x=1, y=2, z=3. Callers set them through SetVar with
				// these indices.
				if (look == 't')
					myIL.Emit(OpCodes.Ldc_I4, 0);
				else if (look == 'x')
					myIL.Emit(OpCodes.Ldc_I4, 1);
				else if (look == 'y')
					myIL.Emit(OpCodes.Ldc_I4, 2);
				else if (look == 'z')
					myIL.Emit(OpCodes.Ldc_I4, 3);

				myIL.Emit(OpCodes.Ldelem_R8);
				// This always succeeds because look already holds this character; it only advances
				// the input.
				match(look);
			}
			else if (look == 'c')
			{
				match('c');
				match('(');
				expression();
				myIL.EmitCall(OpCodes.Call, typeof(Math).GetMethod("Cos"), null);
				match(')');
			}
			else if (look != '\0')
			{
				readNumber();
			}
		}

		private void term()
		{
			factor();
			while (isMulop(look))
			{
				if (look == '*')
				{
					mul();
				}
				else if (look == '/')
				{
					div();
				}
				else if (look == '%')
				{
					mod();
				}

			}
		}

		private void expression()
		{
			term();
			while (isAddop(look))
			{
				if (look == '+')
				{
					add();
				}
				else if (look == '-')
				{
					sub();
				}
			}
		}

		//this is the implementation, really silly at the current state
		private char readChar()
		{
			if (stringIndex < toParse.Length)
			{
				// Past the end, look becomes '\0', which ends every loop in term, expression and
				// readNumber.
				look = toParse[stringIndex++];
			}
			else
			{
	Console.WriteLine("beyond eof");
				look = '\0';
			}
			return look;
		}

		public void ParseString(string inputString)
		{
			//tokenization
			toParse = inputString;
			stringIndex = 0;
			// The first character is loaded before parsing, because every rule inspects look
			// before consuming anything.
			readChar(); //load the first char, to avoid null references
			expression();//start parsing, recurively decending
		}

		public Parser()
		{
		}

		public Parser(String value)
			: this()
		{
			Parse(value);
		}

		/// <summary>
		/// Each call defines a new dynamic assembly and type and replaces parseType and parse.
		/// Variables and the sample table set before the call are not carried over.
		/// </summary>
		public void Parse(string function)
		{
			AppDomain currentDomain = Thread.GetDomain();
			AssemblyName parserAssemblyName = new AssemblyName();
			//assign a name to it
			parserAssemblyName.Name = "DynamicParserAssembly";
			//assign it to the current domain
			AssemblyBuilder parserAssembly = currentDomain.DefineDynamicAssembly(parserAssemblyName, AssemblyBuilderAccess.Run);
			ModuleBuilder parserModule = parserAssembly.DefineDynamicModule("DynamicParserAssembly");
			TypeBuilder parserTypeBuilder = parserModule.DefineType("DynamicParserAssembly", TypeAttributes.Public);

			this.field_vars = parserTypeBuilder.DefineField("variables", typeof(double[]), FieldAttributes.Private);
			this.field_sample = parserTypeBuilder.DefineField("sample", typeof(Hashtable), FieldAttributes.Public);

			//cannot be static due to the ildelem stuff thats used as a whomper bug because ldarg.0 will not be usefull
			ConstructorBuilder conbuilder = parserTypeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, null);
			conIL = conbuilder.GetILGenerator();
			//allocate 255 vars
			conIL.Emit(OpCodes.Ldarg_0);
			// The store array is created in the constructor, so every instance made by Activator
			// already has its 255 slots.
			conIL.Emit(OpCodes.Ldc_I4, 255);
			conIL.Emit(OpCodes.Newarr, typeof(double)); //create data store
			conIL.Emit(OpCodes.Stfld, this.field_vars);
			conIL.Emit(OpCodes.Ret);


			//setVarBuilder, do it this way because we only need one function with index 
			//a -> vals[index]
			this.met_setVar = parserTypeBuilder.DefineMethod("setVar", MethodAttributes.Public, typeof(void), new Type[] { typeof(int), typeof(double) });
			this.il_setVar = this.met_setVar.GetILGenerator();
			this.il_setVar.Emit(OpCodes.Ldarg_0);							//this
			this.il_setVar.Emit(OpCodes.Ldfld, this.field_vars);			//this.variables
			this.il_setVar.Emit(OpCodes.Ldarg_1);							//index
			this.il_setVar.Emit(OpCodes.Ldarg_2);							//a
			this.il_setVar.Emit(OpCodes.Stelem_R8);                         //variables[index] = a
			this.il_setVar.Emit(OpCodes.Ret);

			//setSampleBuilder, stores the given table
			//sample -> this.sample
			this.met_setSample = parserTypeBuilder.DefineMethod("setSample", MethodAttributes.Public, typeof(void), new Type[] { typeof(Hashtable) });
			this.il_setSample = this.met_setSample.GetILGenerator();
			this.il_setSample.Emit(OpCodes.Ldarg_0);							//this
			this.il_setSample.Emit(OpCodes.Ldarg_1);							//sample
			this.il_setSample.Emit(OpCodes.Stfld, this.field_sample);			//this.sample = sample
			this.il_setSample.Emit(OpCodes.Ret);

			//we want a simple class that has a public method
			//Calculate (no args) that returns a double and contains
			//the parsed function
			MethodBuilder meth = parserTypeBuilder.DefineMethod(
				//name and public
				"Calculate",
				MethodAttributes.Public,
				//returns a double
				typeof(double),
				null);

			//and get (spit out) the bytecode
			myIL = meth.GetILGenerator();

			//start to do simple recursice descent parse
			ParseString(function);
			//ret to signify the functions end
			//it will then return value on top of stack
			myIL.Emit(OpCodes.Ret);

			//bake the type!, now it's fully usable
			this.parseType = parserTypeBuilder.CreateType();

			//make a new instance
			this.parse = Activator.CreateInstance(this.parseType);
		}


		//simple calculate call on method builder
		public double Calculate()
		{
			// Every evaluation is a late-bound reflection call, and the double comes back boxed.
			return (double)parseType.InvokeMember(
				"Calculate",
				BindingFlags.InvokeMethod,
				null, parse, null);
		}
	}
}
