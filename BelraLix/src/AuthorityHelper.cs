/*
 * Declares a public class with no fields, properties or methods.
 */
using Commun;
using Data;
using System.Windows;
using System.Windows.Controls;

namespace BelraLix
{
    public class AuthorityHelper
    {
         
    }
}
