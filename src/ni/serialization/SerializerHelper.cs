/*
 * Converts Unity key codes, font styles, text anchors, alignments and colors to and from strings,
 * and turns a semicolon-separated list of expressions into calculator operations. The enum readers
 * mostly fall back to a default on unknown text. keyCodeFromString is the exception: it throws
 * through Enum.Parse. The expression path runs createExpressionsAndVariablesFromString, then
 * processOperation, then process. That path picks an operator and splits the text, then appends a
 * Set operation and an operand to the lists the caller passes in. It looks variables up through
 * GameContext.logicManager, so that manager must be available before any expression is parsed.
 */
using System;
using System.Collections.Generic;
using Collections;
using Tweening;
using ni.game.logic;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ni.serialization {
    public static class SerializerHelper {
        public static KeyCode keyCodeFromString(string str) {
            // Null or empty gives KeyCode.None. Any other text must be a KeyCode name (or a
            // numeric value that Enum.Parse accepts), or an exception is thrown.
            if (string.IsNullOrEmpty(str))
                return KeyCode.None;
            return (KeyCode) Enum.Parse(typeof(KeyCode), str);
        }

        public static string stringFromKeyCode(KeyCode keyCode) {
            return keyCode.ToString();
        }

        public static FontStyle fontStyleFromString(string str) {
            // Matching is exact and case-sensitive, so "Normal", "bold", null or any unknown text
            // all give Normal.
            switch (str) {
                case "Bold":
                    return FontStyle.Bold;
                case "BoldAndItalic":
                    return FontStyle.BoldAndItalic;
                case "Italic":
                    return FontStyle.Italic;
                default:
                    return FontStyle.Normal;
            }
        }

        public static string stringFromFontStyle(FontStyle fontStyle) {
            // Any value outside the four named styles is written as "Normal", which
            // fontStyleFromString reads back as Normal.
            switch (fontStyle) {
                case FontStyle.Bold:
                    return "Bold";
                case FontStyle.Normal:
                    return "Normal";
                case FontStyle.Italic:
                    return "Italic";
                case FontStyle.BoldAndItalic:
                    return "BoldAndItalic";
                default:
                    return "Normal";
            }
        }

        public static TextAnchor textAnchorFromString(string str) {
            // Null or unknown text gives UpperLeft, the same value stringFromTextAnchor writes by
            // default.
            switch (str) {
                case "LowerCenter":
                    return TextAnchor.LowerCenter;
                case "LowerLeft":
                    return TextAnchor.LowerLeft;
                case "UpperLeft":
                    return TextAnchor.UpperLeft;
                case "LowerRight":
                    return TextAnchor.LowerRight;
                case "UpperRight":
                    return TextAnchor.UpperRight;
                case "UpperCenter":
                    return TextAnchor.UpperCenter;
                case "MiddleCenter":
                    return TextAnchor.MiddleCenter;
                case "MiddleLeft":
                    return TextAnchor.MiddleLeft;
                case "MiddleRight":
                    return TextAnchor.MiddleRight;
                default:
                    return TextAnchor.UpperLeft;
            }
        }

        public static string stringFromTextAnchor(TextAnchor textAnchor) {
            switch (textAnchor) {
                case TextAnchor.UpperLeft:
                    return "UpperLeft";
                case TextAnchor.UpperCenter:
                    return "UpperCenter";
                case TextAnchor.UpperRight:
                    return "UpperRight";
                case TextAnchor.MiddleLeft:
                    return "MiddleLeft";
                case TextAnchor.MiddleCenter:
                    return "MiddleCenter";
                case TextAnchor.MiddleRight:
                    return "MiddleRight";
                case TextAnchor.LowerLeft:
                    return "LowerLeft";
                case TextAnchor.LowerCenter:
                    return "LowerCenter";
                case TextAnchor.LowerRight:
                    return "LowerRight";
                default:
                    return "UpperLeft";
            }
        }

        public static TextAlignment textAlignmentFromString(string str) {
            // Only "Center" and "Right" are distinct; "Left" and every other string give Left.
            switch (str) {
                case "Center":
                    return TextAlignment.Center;
                case "Right":
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Left;
            }
        }

        public static string stringFromTextAlignment(TextAlignment textAlignment) {
            switch (textAlignment) {
                case TextAlignment.Center:
                    return "Center";
                case TextAlignment.Right:
                    return "Right";
                default:
                    return "Left";
            }
        }

        public static string stringFromColor(Color color) {
            // The hex format is whatever StringUtils.toHex produces, and colorFromString reads it
            // back through StringUtils.fromHex.
            return StringUtils.toHex(color);
        }

        public static Color colorFromString(string hex) {
            return StringUtils.fromHex(hex);
        }

        public static int[] intArrayFromString(string arrayDecription) {
            // For example, "1,2,3" gives [1,2,3]. An empty string splits into one empty element,
            // so the result has length 1, and a null string throws.
            var strArray = arrayDecription.Split(',');
            var numArray = new int[strArray.Length];
            for (var index = 0; index < strArray.Length; ++index)
                numArray[index] = NIMathUtils.ParseToInt(strArray[index]);
            return numArray;
        }

        public static float[] floatArrayFromString(string arrayDecription) {
            var strArray = arrayDecription.Split(',');
            var numArray = new float[strArray.Length];
            for (var index = 0; index < strArray.Length; ++index)
                numArray[index] = NIMathUtils.ParseToFloat(strArray[index]);
            return numArray;
        }

        /// <summary>
        /// Joins each element's ToString with commas, for example [4,5] gives "4,5", which is the
        /// format the two array readers split. A null array or null element throws.
        /// </summary>
        public static string stringFromArray<TValue>(TValue[] array) {
            var strArray = new string[array.Length];
            for (var index = 0; index < strArray.Length; ++index)
                strArray[index] = array[index].ToString();
            return string.Join(",", strArray);
        }

        public static void createExpressionsAndVariablesFromString(string variablesString,
            ActionList<CalcVarOperation> expressions, List<CalcVarBase> variables) {
            // Segments are handled in order. Empty text or a trailing ';' produces a segment with
            // no operator, which processOperation ignores.
            foreach (var expression in variablesString.Split(';'))
                processOperation(expression, expressions, variables);
        }

        private static void processOperation(string expression, ActionList<CalcVarOperation> expressions,
            List<CalcVarBase> variables) {
            // '+' takes priority whenever it is present. '-' counts only when there is no '=' or
            // '*', so "a=-1" is an assignment of -1 and "a*-2" is a multiplication. Text with no
            // operator adds nothing to either list.
            if (expression.Contains("+"))
                process(expression, '+', CalcVarExpressionCreator.createAddOperation, expressions, variables);
            else if (expression.Contains("-") && !expression.Contains("=") && !expression.Contains("*"))
                process(expression, '-', CalcVarExpressionCreator.createMinusOperation, expressions, variables);
            else if (expression.Contains("="))
                process(expression, '=', CalcVarExpressionCreator.createAssignmentOperation, expressions, variables);
            else if (expression.Contains("*"))
                process(expression, '*', CalcVarExpressionCreator.createMulOperation, expressions, variables);
        }

        private static void process(string expression, char op,
            CalcVarExpressionCreator.OPDelegate opDelegate, ActionList<CalcVarOperation> expressions,
            List<CalcVarBase> variables) {
            var logicManager = GameContext.logicManager;

            // The text contains op, so the split always has at least two parts. Only the first two
            // are used, so "a+b+c" ignores c.
            var strArray = expression.Split(op);

            CalcVarBase calcVarBase;
            CalcVarBase operand;
            var variableName = Str.create(strArray[0]);
            // A "$" prefix names another logic variable as the right side. operand becomes a float
            // copy of that variable's current value, named after the target. It is passed to
            // addRule along with the source, and its calc function returns the source's current
            // float.
            if (strArray[1].StartsWith("$")) {
                calcVarBase = GameContext.logicManager.getVariable(Str.create(strArray[1].Substring(1)));
                operand = new CalcVarFloat(variableName, calcVarBase.getValue().asFloat());
                logicManager.addRule(SystemStrings.str_rule,
                    new CalcVarBase[] { calcVarBase },
                    operand).delegateCalcFunction = () => calcVarBase.getValue().asFloat();
            }
            else {
                // For a literal right side with '-', operand is rebuilt with the sign. For
                // example, "hp-5" gives calcVarBase 5 but operand -5. Other operators use the same
                // object for both.
                calcVarBase = CalcVarBase.createFromStringValue(variableName, strArray[1]);
                operand = op == '-'
                    ? CalcVarBase.createFromStringValue(variableName, op + strArray[1])
                    : calcVarBase;
            }

            // A fresh variable named by SystemStrings.str_result, starting from "0", is passed to
            // the operator delegate as its first argument.
            var variable = CalcVarBase.createFromStringValue(SystemStrings.str_result, "0");
            // The left operand is the target variable fetched from the logic manager, and the
            // right operand is calcVarBase, which is either the referenced variable or the
            // literal.
            var calcVarExpressionBase = opDelegate(variable,
                new VariableExpression(logicManager.getVariable(Str.create(strArray[0]))),
                new VariableExpression(calcVarBase));

            // Set pairs the target variable with the built expression. The cast requires
            // opDelegate's result to be an ICalcVarExpression.
            expressions.add(new CalcVarOperation.Set(logicManager.getVariable(Str.create(strArray[0])),
                (ICalcVarExpression) calcVarExpressionBase));
            // One operand is added per processed segment, in the same order as the operations
            // added to expressions.
            variables.Add(operand);
        }
    }
}
