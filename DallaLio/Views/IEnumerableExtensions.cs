/*
 * Lazily walks a category tree depth-first with an explicit stack instead of recursion.
 */
using System.Collections.Generic;
using DallaLio.Models;
namespace DallaLio.Views
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<Category> Traverse(this Category root)
        {
            var stack = new Stack<Category>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                yield return current;
                // Children are pushed in order, so the last child pops first: children A, B yield
                // B then A.
                foreach (var c in current.Children)
                    stack.Push(c);
            }
        }
    }
}
