/*
 * Reflects once over a type to collect its XML element name, optional alias, allowed child types,
 * attribute-marked handler methods, and a static create handler or a fallback constructor. The
 * parser then calls CreateObject and the Invoke methods on the element's descriptor. Each Invoke
 * method uses an interface implementation on non-generic types, and otherwise the reflected
 * method. A false return or a thrown exception from a handler is reported through
 * CyXmlParser.AbortParser with a message. For generic types, handlers found on the declared type
 * are ignored and looked up again on each target's runtime type.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
   // Describes a single class type for use with the CyXmlParser class
   // NOTE: this was made internal to debug build issues under release builds. these don't exist anymore
   //       but making them internal for now for clarity. 
   internal class CyXmlClassDescr
   {
      public bool HasDefaultChildHandler { get { return m_childContentHandler != null; } }
      public bool HasChildAddedHandler { get { return m_childAddedHandler != null; } }
      public bool HasAttrMapper { get { return m_attrHandler != null; } }
      public bool UseDefaultAttrMapper { get { return m_useDefaultAttrMapper; } }

      public ReadOnlyCollection<Type> ChildTypes { get { return m_childTypes.AsReadOnly(); } }
      public Type DescribedType { get { return m_type; } }
      public string ElementName { get { return m_elementName; } }
      public string AliasName { get { return m_aliasName; } }

      /// <summary>
      /// With inherit set to false, only attributes declared directly on t are returned.
      /// </summary>
      public static TAttr[] GetAttrs<TAttr>(Type t) where TAttr : Attribute
      {
         Object[] attrs = t.GetCustomAttributes(typeof(TAttr), false) as Object[];
         return attrs as TAttr[];
      }

      public static TAttr[] GetAttrs<TAttr>(MethodInfo m) where TAttr : Attribute
      {
         Object[] attrs = m.GetCustomAttributes(typeof(TAttr), false) as Object[];
         return attrs as TAttr[];
      }

      /// <summary>
      /// Returns the first instance method, public or not, that carries TAttr, or null when none
      /// does. If several carry it, which one wins depends on the order GetMethods returns them in.
      /// </summary>
      private MethodInfo GetMethodByAttr<TAttr>(Type t) where TAttr : Attribute
      {
         MethodInfo[] methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
         foreach (MethodInfo m in methods)
         {
            TAttr[] attr = GetAttrs<TAttr>(m);
            if (attr.Length > 0)
            {
               return m;
            }
         }
         return null;
      }

      public CyXmlClassDescr(Type t)
      {
         m_type = t;
         // Generic types resolve their handlers on each target's runtime type.
         m_isTemplateType = t.IsGenericType;
         m_useDefaultAttrMapper = GetAttrs<CyXmlUseDefaultAttrMapperAttribute>(t).Length > 0;

         CyXmlElementNameAttribute[] names = GetAttrs<CyXmlElementNameAttribute>(t);
         // Without the element-name attribute, a class named Foo maps to the element "Foo".
         m_elementName = names.Length > 0 ? names[0].ElementName : t.Name;
         CyXmlTypeAliasAttribute[] aliases = GetAttrs<CyXmlTypeAliasAttribute>(t);
         m_aliasName = aliases.Length > 0 ? aliases[0].AliasName : null;

         m_childTypes = new List<Type>();
         // Types from every child-types attribute are concatenated in order, and duplicates are
         // kept.
         foreach (CyXmlChildTypesAttribute attr in GetAttrs<CyXmlChildTypesAttribute>(t))
         {
            m_childTypes.AddRange(attr.Types);
         }

         m_childContentHandler = GetMethodByAttr<CyXmlChildContentHandlerAttribute>(t);
         m_childAddedHandler = GetMethodByAttr<CyXmlChildAddedHandlerAttribute>(t);
         m_attrHandler = GetMethodByAttr<CyXmlAttrMapperAttribute>(t);

         // The create handler is a static method; otherwise the (parser, reader, parent)
         // constructor builds the object, or the parameterless one for value types.
         foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
         {
            if (GetAttrs<CyXmlCreateHandlerAttribute>(m).Length > 0)
            {
               // The method's signature must match CreateHandlerDel or CreateDelegate throws. Only
               // the first marked static method is used.
               m_createHandler = (CreateHandlerDel)Delegate.CreateDelegate(typeof(CreateHandlerDel), m);
               break;
            }
         }
         BindingFlags ctorFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
         m_specialCtor = t.IsValueType
            ? t.GetConstructor(ctorFlags, null, Type.EmptyTypes, null)
            : t.GetConstructor(ctorFlags, null, new Type[] { typeof(CyXmlParser), typeof(XmlReader), typeof(object) }, null);
      }

      public bool InvokeChildContentHandler(Object tgt, CyXmlClassDescr tgtDescr, CyXmlParser p, XmlReader r)
      {
         bool error = false;
         Exception exc = null;

         MethodInfo mi = m_childContentHandler;
         Object[] args;

         // On an element, the handler gets a subtree reader bounded to that element; on any other
         // node type it gets the parser's reader itself.
         if (r.NodeType == System.Xml.XmlNodeType.Element)
         {
            args = new Object[] { p, r.ReadSubtree() };
         }
         else
         {
            args = new Object[] { p, r };
         }

         if (m_isTemplateType)
         {
            mi = GetMethodByAttr<CyXmlChildContentHandlerAttribute>(tgt.GetType());
         }

         try
         {
            // The interface call is used only for non-generic types, and it receives the same
            // reader chosen in args.
            if (!m_isTemplateType && tgt is ICyXmlChildContentHandler)
            {
               error = !((ICyXmlChildContentHandler)tgt).ChildContentHandler(p, args[1] as XmlReader);
            }
            else if (!(bool)mi.Invoke(tgt, args))
            {
               error = true;
            }
         }
         catch (TargetInvocationException e)
         {
            error = true;
            exc = e.InnerException;
         }
         catch (Exception e)
         {
            error = true;
            exc = e;
         }

         if (error)
         {
            string msg = String.Format("Parse error in '{0}' child content handler.", tgtDescr.DescribedType.ToString());
            // A plain false return carries no exception, so the message then names only the type.
            if (exc != null)
            {
               msg += " " + exc.Message;
            }

            CyXmlParser.AbortParser(r, msg, exc);
         }

         // Every path that reaches this line returns true; failures are reported only through
         // AbortParser.
         return true;
      }

      public bool InvokeChildAddedHandler(Object parent, CyXmlParser p, Object child, string childElement, CyXmlClassDescr childDescr, XmlReader r)
      {
         bool error = false;
         Exception exc = null;

         MethodInfo mi = m_childAddedHandler;
         // The argument order matches the ChildAddedHandler interface call: parser, child, element
         // name.
         Object[] args = { p, child, childElement };

         if (m_isTemplateType)
         {
            mi = GetMethodByAttr<CyXmlChildAddedHandlerAttribute>(parent.GetType());
         }

         try
         {
            if (!m_isTemplateType && parent is ICyXmlChildAddedHandler)
            {
               error = !((ICyXmlChildAddedHandler)parent).ChildAddedHandler(p, child, childElement);
            }
            else if (!(bool)mi.Invoke(parent, args))
            {
               error = true;
            }
         }
         catch (TargetInvocationException e)
         {
            error = true;
            exc = e.InnerException;
         }
         catch (Exception e)
         {
            error = true;
            exc = e;
         }

         if (error)
         {
            StringBuilder error_sb = new StringBuilder();
            error_sb.Append("Error processing element '");
            // The message names the child's element, not the parent's type.
            error_sb.Append(childDescr.ElementName);
            error_sb.Append("'.");

            if (exc != null)
            {
               error_sb.Append(" ");
               error_sb.Append(exc.Message);
            }

            CyXmlParser.AbortParser(r, error_sb.ToString(), exc);
         }

         return true;
      }

      public bool InvokeAttrMapper(Object tgt, CyXmlParser p, XmlReader r)
      {
         bool error = false;
         Exception exc = null;

         MethodInfo mi = m_attrHandler;
         Object[] args = { p, r };

         if (m_isTemplateType)
         {
            mi = GetMethodByAttr<CyXmlAttrMapperAttribute>(tgt.GetType());
         }

         try
         {
            if (!m_isTemplateType && tgt is ICyXmlAttrMapper)
            {
               error = !((ICyXmlAttrMapper)tgt).MapXmlAttribute(p, r);
            }
            else if (!(bool)mi.Invoke(tgt, args))
            {
               error = true;
            }
         }
         catch (TargetInvocationException e)
         {
            error = true;
            exc = e.InnerException;
         }
         catch (Exception e)
         {
            error = true;
            exc = e;
         }

         if (error)
         {
            // The message is fixed, and any caught exception is passed along separately.
            CyXmlParser.AbortParser(r, "AttrMapper Handler Failed", exc);
         }

         return true;
      }

      public Object CreateObject(CyXmlParser p, XmlReader r, Object parent)
      {
         // The argument order here must match the reference-type constructor signature looked up
         // in the descriptor's constructor.
         Object[] args = { p, r, parent };
         Object res;

         // A marked static create handler takes precedence over any constructor.
         if (m_createHandler != null)
         {
            res = m_createHandler(p, r, parent);
         }
         else
         {
            if (m_type.IsValueType)
            {
               // Value types use the parameterless constructor, so parser, reader and parent are
               // not passed.
               res = m_specialCtor.Invoke(null);
            }
            else
            {
               res = m_specialCtor.Invoke(args);
            }
         }

         return res;
      }

      private Type m_type;
      private bool m_useDefaultAttrMapper;
      private string m_elementName;
      /// <summary>
      /// Set from IsGenericType; it switches every handler lookup to the target's runtime type.
      /// </summary>
      private bool m_isTemplateType;
      private ConstructorInfo m_specialCtor;
      private CreateHandlerDel m_createHandler;

      private MethodInfo m_childContentHandler;
      private MethodInfo m_attrHandler;
      private MethodInfo m_childAddedHandler;

      private List<Type> m_childTypes;

      private string m_aliasName;
   }
}
