/*
 * Holds an operator symbol with its argument count and precedence. The constructor sets all three,
 * and getter methods read them back.
 */
namespace DRADEVO.Base.Informes
{
    public class Operator
    {
        int args = 0;
        string op = "";
        /// <summary>
        /// int.MaxValue is only the field's initial value; the constructor always replaces it.
        /// </summary>
        int prec = int.MaxValue;

        public Operator(string _operator, int arguments, int precedence)
        {
            this.op = _operator;
            this.args = arguments;
            this.prec = precedence;
        }

        public int precedence()
        {
            return this.prec;
        }

        public string getOperator()
        {
            return this.op;
        }
        public int arguments()
        {
            return this.args;
        }

    }
}
