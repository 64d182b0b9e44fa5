-- The test database for DbStudio's tests: loaded into "testdb" by .ci/start-postgres.
CREATE SCHEMA sales;

CREATE TABLE public.customers (
    id serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    email varchar(200),
    created date DEFAULT current_date
);
CREATE INDEX customers_name_idx ON public.customers (name);

CREATE TABLE public.orders (
    id serial PRIMARY KEY,
    customer_id integer NOT NULL REFERENCES public.customers (id),
    amount numeric(10,2) NOT NULL,
    note text
);

CREATE TABLE sales.regions (code char(2) PRIMARY KEY, title varchar(50));

INSERT INTO public.customers (name, email)
SELECT 'Customer ' || i, 'c' || i || '@example.com' FROM generate_series(1, 25) AS i;
UPDATE public.customers SET created = NULL WHERE id = 25;
INSERT INTO public.orders (customer_id, amount) SELECT (i % 25) + 1, i * 1.5 FROM generate_series(1, 40) AS i;
INSERT INTO sales.regions VALUES ('NO', 'North'), ('SO', 'South');

CREATE FUNCTION public.touch_customer() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    NEW.created := current_date;
    RETURN NEW;
END;
$$;
CREATE TRIGGER customers_touch BEFORE INSERT OR UPDATE ON public.customers
    FOR EACH ROW EXECUTE FUNCTION public.touch_customer();

CREATE VIEW public.big_orders AS
    SELECT o.id, c.name, o.amount FROM public.orders o JOIN public.customers c ON c.id = o.customer_id
    WHERE o.amount > 30;

CREATE FUNCTION public.order_total(p_customer integer) RETURNS numeric LANGUAGE sql AS
    'SELECT coalesce(sum(amount), 0) FROM public.orders WHERE customer_id = p_customer';
CREATE FUNCTION public.order_total(p_customer integer, p_min numeric) RETURNS numeric LANGUAGE sql AS
    'SELECT coalesce(sum(amount), 0) FROM public.orders WHERE customer_id = p_customer AND amount >= p_min';
CREATE FUNCTION public.add_one(i integer) RETURNS integer LANGUAGE sql AS 'SELECT i + 1';

CREATE PROCEDURE public.add_customer(p_name varchar) LANGUAGE sql AS
    $$ INSERT INTO public.customers (name) VALUES (p_name) $$;

CREATE EXTENSION hstore;
CREATE EXTENSION postgres_fdw;
CREATE SERVER loopback FOREIGN DATA WRAPPER postgres_fdw OPTIONS (host '127.0.0.1', port :'port', dbname 'testdb');
CREATE USER MAPPING FOR postgres SERVER loopback OPTIONS (user 'postgres', password :'password');
CREATE FOREIGN TABLE public.remote_regions (code char(2), title varchar(50))
    SERVER loopback OPTIONS (schema_name 'sales', table_name 'regions');
